/*
 * Signs in through MyGPGS, submits any improved totals to four leaderboards and then opens the
 * leaderboard view. Start initialises and requests sign-in with one-second pauses, WaitForSignIn
 * polls once a second until signed in, and OnSignIn runs the submissions; Back fades out and
 * returns to the main menu once.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Leaderboards : MonoBehaviour
{
    public TextMesh text;

    public IEnumerator Start()
    {
        text.text = Trl.Get("tSigningIn");
        
        MyGPGS.Init();
        yield return new WaitForSeconds(1);
        MyGPGS.SignIn();
        yield return new WaitForSeconds(1);

            StartCoroutine(WaitForSignIn());
    }

    public IEnumerator WaitForSignIn()
    {
        while(true)
        {
            if(MyGPGS.IsSignedIn()) 
            {
                StartCoroutine( OnSignIn());
                yield break;
            }
            
            yield return new WaitForSeconds(1);
        }
    }

    public IEnumerator OnSignIn()
    {
        text.text = string.Empty;


            // Index i of scoreID pairs with MissionManager.GetTotalScore(i) and the PlayerPrefs
            // key "lastSubmittedScore" + i.
            string[] scoreID = new string[4]{ 
                "LEADERBOARD_ID_1", 
                "LEADERBOARD_ID_2", 
                "LEADERBOARD_ID_3", 
                "LEADERBOARD_ID_4" };

            long[] score = new long[4];


            long[] lastScore = new long[4];

int i;
for (i=0;i<4;i++) 
 {
     score[i] = MissionManager.GetTotalScore(i);
     // A missing key counts as 0, so the first positive total for a board is submitted.
     if (PlayerPrefs.HasKey("lastSubmittedScore" + i)) lastScore[i] = PlayerPrefs.GetInt("lastSubmittedScore" + i);
     else lastScore[i] = 0;

         // Only positive scores above the last stored one are sent.
         if (score[i] > 0)
         if (lastScore[i] < score[i]) 
         {

                MyGPGS.SubmitScore(scoreID[i], score[i]);
                // Storing the submitted value means later visits skip boards whose total has not
                // risen; for example, a total of 1200 after storing 1200 is not sent again.
                PlayerPrefs.SetInt("lastSubmittedScore" + i, (int)score[i]);
                yield return new WaitForSeconds(0.5f);
         }
 }   

                // Opens the leaderboard UI after all four indices have been checked.
                MyGPGS.ShowLeaderboards();
    }

    bool loading = false;
    public IEnumerator Back()
    {
        if (loading) yield break;
        loading = true;

        gameObject.SendMessage("FadeOut", 0.35f);
        yield return new WaitForSeconds(0.3f);
        Application.LoadLevel("mainMenu");
    }
    public void Main()
    {

    }
}
