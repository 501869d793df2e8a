/*
 * Loads a StartApp ad on start and quits the app when Escape is released and StartApp's back-press
 * handler returns false.
 */
using UnityEngine;

public class StartAppBackPlugin : MonoBehaviour
{
    private void Start()
    {
        StartApp.StartAppWrapper.loadAd();
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) &&
            !StartApp.StartAppWrapper.onBackPressed(gameObject.name))
        {
            exit();
        }
    }

    private void exit()
    {
        Application.Quit();
    }
}
