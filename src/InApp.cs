/*
 * Sells in-app products through the OpenIAB plugin and applies each purchase to the game's shared
 * state. Start maps the product IDs and initializes billing. OnEnable and OnDisable attach and
 * detach handlers on OpenIABEventManager. purchaseProd starts a purchase or a restore and records
 * the requested type in typePur before the store answers. purchaseSucceededEvent then chooses what
 * to grant from typePur and checks the returned SKU only in the restore case. Granted currency is
 * saved through Shared.Instance.SaveScore and shown on three labels.
 */
using UnityEngine;
using OnePF;

public class InApp : MonoBehaviour
{
    /// <summary>
    /// SKU1 to SKU5 correspond to purchaseProd types 1 to 5, and SKU6 corresponds to type 7.
    /// </summary>
    const string SKU1 = "com.oblavio.tooni.25000";
    const string SKU2 = "com.oblavio.tooni.100000";
    const string SKU3 = "com.oblavio.tooni.250000";
    const string SKU4 = "com.oblavio.tooni.unlockall";
    const string SKU5 = "com.oblavio.tooni.removeads";
	const string SKU6 = "oblavio.tooni.multiplier";
    /// <summary>
    /// Becomes true once billingSupportedEvent fires.
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// Holds the last type passed to purchaseProd and is read later by purchaseSucceededEvent, so
    /// it must still hold that value when the store's reply arrives.
    /// </summary>
    public int typePur;
	public UIPanel p;
	public UILabel l1,l2,l3;
    public UIButton AdsBt,multiplierBt;
    /// <summary>
    /// Removes exactly the handlers added in OnEnable, so a disabled component stops receiving
    /// store callbacks; every += below needs a matching -= here.
    /// </summary>
    void OnDisable() {
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        OpenIABEventManager.transactionRestoredEvent -= restoreSucceedEvent;
    }
    void OnEnable()
    {


        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        OpenIABEventManager.transactionRestoredEvent += restoreSucceedEvent;
    }

    void Start()
    {
        // Each SKU maps to itself for the Google store, so the same ID is used in game code and in
        // that store.
        OpenIAB.mapSku(SKU1, OpenIAB_Android.STORE_GOOGLE, SKU1);
        OpenIAB.mapSku(SKU2, OpenIAB_Android.STORE_GOOGLE, SKU2);
        OpenIAB.mapSku(SKU3, OpenIAB_Android.STORE_GOOGLE, SKU3);
        OpenIAB.mapSku(SKU4, OpenIAB_Android.STORE_GOOGLE, SKU4);
        OpenIAB.mapSku(SKU5, OpenIAB_Android.STORE_GOOGLE, SKU5);
		OpenIAB.mapSku(SKU6, OpenIAB_Android.STORE_GOOGLE, SKU6);

        // Key for store
        const string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        // Define and register stores with keys (if needed)
        Options options = new Options();

        // Timeouts are in milliseconds: 20 seconds for the inventory check and 10 seconds for
        // store discovery, while checkInventory false skips that check during setup.
        options.checkInventoryTimeoutMs = 20000;
        options.discoveryTimeoutMs = 10000;
        options.checkInventory = false;
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;

        // Stores are listed in order of preference.
        options.prefferedStoreNames = new string[] {
            OpenIAB_Android.STORE_GOOGLE,
            OpenIAB_Android.STORE_AMAZON,
            OpenIAB_Android.STORE_YANDEX,
            OpenIAB_iOS.STORE
        };
        // Only the Google store receives a key here.
        options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, key);

        // Transmit options and start the service
        OpenIAB.init(options);
    }

    void Update() {
    }
    private void billingSupportedEvent()
    {
        _isInitialized = true;
		Debug.Log ("billingSupportedEvent");
    }

    private void billingNotSupportedEvent(string error)
    {
		Debug.Log ("billingNotSupportedEvent: " + error);
    }

    private void queryInventorySucceededEvent(Inventory inventory)
    {
		Debug.Log ("queryInventorySucceededEvent: " + inventory);
    }

    private void queryInventoryFailedEvent(string error)
    {
		Debug.Log ("queryInventoryFailedEvent: " + error);
    }

    private void purchaseSucceededEvent(Purchase purchase)
    {
		Debug.Log ("purchaseSucceededEvent: " + purchase.Sku);
           // The grant depends on typePur, not on purchase.Sku. For example, purchaseProd(2)
           // followed by success raises currency from 5000 to 105000, saves it and writes "105000"
           // to l1, l2 and l3.
           switch (typePur)
            {
                case 1:

                    Shared.Instance.currency += 25000.0f;
                    Shared.Instance.SaveScore();
                    l1.text = l2.text = l3.text= Shared.Instance.currency.ToString();
                    break;
                case 2:

                    Shared.Instance.currency += 100000.0f;
                    Shared.Instance.SaveScore();
                    l1.text = l2.text = l3.text= Shared.Instance.currency.ToString();
                    break;
                case 3:

                    Shared.Instance.currency += 250000.0f;
                    Shared.Instance.SaveScore();
                    l1.text = l2.text = l3.text= Shared.Instance.currency.ToString();
                    break;
                // Unlocking everything also removes ads, then reloads scene 0 asynchronously so
                // the new state takes effect.
                case 4:
                    Shared.Instance.unlockAll();
                    Shared.Instance.unlockDone(1);
					Shared.Instance.removeAdsDone (1);
                    Application.LoadLevelAsync(0);
                    break;
                case 5:
                    Shared.Instance.removeAdsDone(1);
                    AdsBt.enabled = false;
                    break;
                // Type 6 is a restore, so purchase.Sku decides which entitlement to reapply; a SKU
                // other than SKU4 or SKU5 changes nothing.
                case 6:
                Debug.Log("Restore Event Successfull");
                if(purchase.Sku == SKU5)
                {
                    Shared.Instance.removeAdsDone(1);
                    AdsBt.enabled = false;
                }
                if(purchase.Sku == SKU4)
                {
                    Shared.Instance.unlockAll();
                    Shared.Instance.unlockDone(1);
					Shared.Instance.removeAdsDone (1);
                    Application.LoadLevelAsync(0);
                }
                    break;
			case 7:
				Shared.Instance.setMultiplier(true);
				multiplierBt.enabled = false;
				// Fades the button to alpha 0 over zero seconds, which hides it at once.
				TweenAlpha.Begin(multiplierBt.gameObject, 0.0f, 0);
				break;
			
            }

    }
    /// <summary>
    /// Receives the restored SKU as a string from transactionRestoredEvent. It reapplies the same
    /// entitlements as the restore branch above and also disables AdsBt for SKU4.
    /// </summary>
    void restoreSucceedEvent(string purchase)
    {
        Debug.Log("Restored" + purchase);
        if (purchase == SKU4)
        {
            Shared.Instance.unlockAll();
            Shared.Instance.unlockDone(1);
            Shared.Instance.removeAdsDone(1);
            AdsBt.enabled = false;
            Application.LoadLevelAsync(0);
        }
        else if(purchase == SKU5)
        {
            Shared.Instance.removeAdsDone(1);
            AdsBt.enabled = false;
        }
    }

    private void purchaseFailedEvent(int errorCode, string errorMessage)
    {
		Debug.Log ("purchaseFailedEvent: " + errorMessage);
    } 

    private void consumePurchaseSucceededEvent(Purchase purchase)
    {
		Debug.Log ("consumePurchaseSucceededEvent: " + purchase);
    }

    private void consumePurchaseFailedEvent(string error)
    {
		Debug.Log ("consumePurchaseFailedEvent: " + error);
    }

    /// <summary>
    /// Public entry point for the shop UI. Types 1 to 5 and 7 start a purchase with an empty
    /// payload, and 6 starts a restore. Any other value still overwrites typePur but starts
    /// nothing.
    /// </summary>
    public void purchaseProd(int type)
    {
        typePur = type;
         switch (typePur)
            {
                case 1:

                    OpenIAB.purchaseProduct(SKU1, string.Empty);
                    break;
                case 2:

                     OpenIAB.purchaseProduct(SKU2, string.Empty);
                    break;
                case 3:

                     OpenIAB.purchaseProduct(SKU3, string.Empty);
                    break;
                case 4:

                    OpenIAB.purchaseProduct(SKU4, string.Empty);
                    break;
                case 5:

                    OpenIAB.purchaseProduct(SKU5, string.Empty);
                    break;
                case 6:

                    OpenIAB.restoreTransactions();
                Debug.Log("Restore Event");
                    break;
			case 7:
				OpenIAB.purchaseProduct(SKU6, string.Empty);
				break;
            }
        
    }
}
