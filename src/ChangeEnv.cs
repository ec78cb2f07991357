/*
 * Activates one of three environment objects, chosen by a code of "01" to "03". Pressing
 * "ChangeEnv" advances the code, saves it to the "SelectedEnv" preference and reloads the current
 * scene. After the reload, Awake applies whatever value it reads.
 */
using UnityEngine;
using TransformCar;

public class ChangeEnv : MonoBehaviour
{

    public string selectedEnv;
    public GameObject[] Envs;


  
    void Awake()
    {
        // The starting code comes from Shared.Instance.env, not from the "SelectedEnv" preference
        // that Update writes.
        selectedEnv = Shared.Instance.env;

        SetSelectedEnv();
    }

    void Update()
    {
        if (CrossPlatformInput.GetButtonDown("ChangeEnv"))
        {
            // Cycles 01→02→03→01. Any other code is saved unchanged and the scene is still
            // reloaded.
            switch (selectedEnv)
            {
                case "01":
                    selectedEnv = "02";
                    break;
                case "02":
                    selectedEnv = "03";
                    break;
                case "03":
                    selectedEnv = "01";
                    break;
            }
            PlayerPrefs.SetString("SelectedEnv", selectedEnv);
            Application.LoadLevelAsync(Application.loadedLevelName);
        }
    }

    /// <summary>
    /// Code "0N" shows Envs[N-1], so Envs needs three entries. An unmatched code leaves every
    /// environment as placed in the scene.
    /// </summary>
    void SetSelectedEnv()
    {
        switch (selectedEnv)
        {
            case "01":
                Envs[0].SetActive(true);
                Envs[1].SetActive(false);
                Envs[2].SetActive(false);
                break;
            case "02":
                Envs[0].SetActive(false);
                Envs[1].SetActive(true);
                Envs[2].SetActive(false);
                break;
            case "03":
                Envs[0].SetActive(false);
                Envs[1].SetActive(false);
                Envs[2].SetActive(true);
                break;
        }
    }
}
