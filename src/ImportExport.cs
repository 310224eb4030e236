/*
 * Shows local and cloud save progress side by side and offers to import or export between them.
 * Start initialises MyGPGS and requests sign-in, then WaitForSignIn polls once a second and calls
 * OnSignIn, which snapshots the local save into stateLocal and starts Import to download slot
 * SAVE_SLOT into stateCloud. Both strings are reduced to five counters by SaveLoad.CountSaveData
 * for display and comparison, and SetupImportExportButtons enables only the direction that does
 * not lose progress. Apply and Export act on the stored stateCloud and stateLocal, and their
 * buttons are only enabled once Import has finished.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ImportExport : MonoBehaviour
{
    public GameObject buttonImport;
    public GameObject buttonExport;
    public TextMesh text;
    public TextMesh textLabel;
    public TextMesh textLabelTop;

    public TextMesh textLocal;
    public TextMesh textCloud;

    /// <summary>
    /// Raw save strings: stateLocal is captured once at sign-in, while stateCloud is filled by
    /// Import and overwritten by Export.
    /// </summary>
    string stateLocal = string.Empty;
    string stateCloud = string.Empty;

    const int SAVE_SLOT = 0;

    public IEnumerator Start()
    {
        buttonExport.SetActive(false);
        buttonImport.SetActive(false);
        textLocal.text = string.Empty;
        textCloud.text = string.Empty;

        buttonImport.SetActive(false);
        buttonExport.SetActive(false);
        textLabel.text = string.Empty;
        textLabelTop.text = string.Empty;
        textLocal.text = string.Empty;
        textCloud.text = string.Empty;
        text.text = Trl.Get("tSigningIn");

        MyGPGS.Init();     
        yield return new WaitForSeconds(1);
        MyGPGS.SignIn();
        yield return new WaitForSeconds(1);


            StartCoroutine(WaitForSignIn());
    }

    /// <summary>
    /// Row titles in the same order as the five values PrintData writes, so the label column lines
    /// up with both data columns.
    /// </summary>
    public string PrintLabel()
    {
        string str = string.Empty;

        str += Trl.Get("tCash");
        str += "\n" + Trl.Get("tUpgrades");
        str += "\n" + Trl.Get("tMissions");
        str += "\n" + Trl.Get("tStars");
        str += "\n" + Trl.Get("tScore");

        return str;
    }
    /// <summary>
    /// Formats the five counters from CountSaveData one per line, with a dollar sign on the first
    /// and last rows, which PrintLabel titles as cash and score.
    /// </summary>
    public string PrintData(string text)
    {
        string str = string.Empty;

        int[] val = new int[5];
        SaveLoad.CountSaveData(text, val);

        str += "$" + val[0];
        str += "\n" + val[1];
        str += "\n" + val[2];
        str += "\n" + val[3];
        str += "\n$" + val[4];

        return str;
    }
    /// <summary>
    /// True only if every one of A's five counters is at least the matching counter of B. For A =
    /// {10,2,3,1,50} and B = {10,2,3,1,60} the last pair fails, so it returns false; equal data
    /// gives true in both directions.
    /// </summary>
    public bool DataAGreaterOrEqualThanB(string A, string B)
    {
        int i = 0;
        int[] aa = new int[5];
        int[] bb = new int[5];

        SaveLoad.CountSaveData(A, aa);
        SaveLoad.CountSaveData(B, bb);

        for (i = 0; i < 5; i++) if (aa[i] < bb[i]) return false;
        return true;
    }

    public IEnumerator WaitForSignIn()
    {
        while(true)
        {
            if(MyGPGS.IsSignedIn()) 
            {
                OnSignIn();
                yield break;
            }
            
            yield return new WaitForSeconds(1);
        }
    }

    public void OnSignIn()
    {
        text.text = Trl.Get("tSignedIn");
            
        textLabel.text = PrintLabel();
        textLabelTop.text = Trl.Get("tLocalData") + "        " + Trl.Get("tCloudData");

        stateLocal = SaveLoad.CreateSaveString();

        textLocal.text = PrintData( stateLocal);

        // Placeholder shown until Import fills in the cloud column.
        textCloud.text = "?\n?\n?\n?";

        StartCoroutine(Import());
    }

    /// <summary>
    /// Requests slot SAVE_SLOT and polls IsDownloaded every half second, redrawing the importing
    /// text with k dots, where k cycles 0 to 7 through k = (k + 1) % 8.
    /// </summary>
    public IEnumerator Import()
    {
        buttonImport.SetActive(false);
        MyGPGS.LoadFromCloud(SAVE_SLOT, false);
        stateCloud = string.Empty;

        int k = 0;
        while( !MyGPGS.IsDownloaded() )
        {
            textCloud.text = "\n" + Trl.Get("tImporting");
            for (int i = 0; i < k; i++) textCloud.text += ".";
            k = (k + 1) % 8;

            yield return new WaitForSeconds(0.5f);
        }

        text.text = Trl.Get("tSignedIn");

        stateCloud = MyGPGS.GetData(SAVE_SLOT);
        // An empty download means nothing is stored in the cloud, so only exporting is offered.
        if (stateCloud == string.Empty)
        {
            textCloud.text = "\n" + Trl.Get("tNoDataOnCloud");
            buttonExport.SetActive(true);
        }
        else
        {

            textCloud.text =  PrintData(stateCloud);

            SetupImportExportButtons();
        }

        yield break;
    }
    /// <summary>
    /// Export is enabled when local is at least cloud on every counter, Import when cloud is at
    /// least local on every counter, and both when each side leads on some counter. Equal data
    /// takes the first branch, so only Export shows.
    /// </summary>
    public void SetupImportExportButtons()
    {
        buttonExport.SetActive(false);
        buttonImport.SetActive(false);

        if (DataAGreaterOrEqualThanB(stateLocal, stateCloud)) buttonExport.SetActive(true);
        else
            if (DataAGreaterOrEqualThanB(stateCloud, stateLocal)) buttonImport.SetActive(true);
            else
            {
                buttonExport.SetActive(true);
                buttonImport.SetActive(true);
            }


    }

    /// <summary>
    /// Writes the downloaded cloud string into the game through SaveLoad.ApplyLoadString and shows
    /// it in the local column; stateLocal itself is not updated.
    /// </summary>
    public void Apply()
    {
        text.text = Trl.Get("tGameImported");
        SaveLoad.ApplyLoadString(stateCloud);
        textLocal.text =  PrintData(stateCloud);

        buttonExport.SetActive(false);
        buttonImport.SetActive(false);
    }
    /// <summary>
    /// Uploads the sign-in snapshot stateLocal to slot SAVE_SLOT and copies it into stateCloud, so
    /// the cloud column shows it without downloading again.
    /// </summary>
    public void Export()
    {

        buttonExport.SetActive(false);
        buttonImport.SetActive(false);

        text.text = Trl.Get("tGameExported");
        MyGPGS.SaveToCloud(SAVE_SLOT, stateLocal);

        stateCloud = stateLocal;
        textCloud.text = PrintData( stateLocal);

        buttonExport.SetActive(false);
        buttonImport.SetActive(false);
    }

    /// <summary>
    /// Guards Back so repeated presses start only one fade and scene load.
    /// </summary>
    bool loading = false;
    public IEnumerator Back()
    {
        if (loading) yield break;
        loading = true;

        // The fade message goes out before the 0.3 second wait, so the fade runs before the main
        // menu scene is loaded.
        gameObject.SendMessage("FadeOut", 0.35f);
        yield return new WaitForSeconds(0.3f);
        Application.LoadLevel("mainMenu");
    }
    public void Main()
    {

    }
}
