/*
 * Runs the level's finish trigger. A spinner shows by colour and speed whether any ziplocks
 * remain, and when the live bike enters with none left, the level is completed. Completion pauses
 * time, awards currency, compares the run against the best time stored per level in PlayerPrefs,
 * unlocks the next level and fills the win panel through the gameplay manager, which is found by
 * name. The finished flag and the zero time scale set on completion last until Return is pressed
 * in Update.
 */
using System;

using UnityEngine;



using UnityScript.Lang;
[Serializable]
public class finish : MonoBehaviour
{
    public bool finished;
    /// <summary>
    /// Zero means this level has no record yet. Awake loads any stored value, and levelComplete
    /// treats zero as a first completion.
    /// </summary>
    public float bestTime;
    private string bestTimeToDisplay;
    public Transform spinner;
    public int spinnerSpeed1;
    public int spinnerSpeed2;
    private int spinSpeed;

    public finish()
    {
        this.bestTimeToDisplay = "n/a";
        this.spinnerSpeed1 = 100;
        this.spinnerSpeed2 = 300;
        this.spinSpeed = 1;
    }

    public virtual void Update()
    {
        // Return undoes the pause set by levelComplete. While timeScale is 0, deltaTime is zero,
        // so the spinner also stands still until then.
        if (UnityEngine.Input.GetKeyDown(KeyCode.Return)) {
            this.finished = false;
            Time.timeScale = 1;
        }
        gameplayManager gamePlayManager = GameObject.Find("_manager").GetComponent(typeof(gameplayManager)) as gameplayManager;
        int ziplocksLeft = gamePlayManager.ziplockLeft;
        // The spinner is yellow and slow (100 degrees per second by default) while any ziplocks
        // remain, and green and fast (300) once none are left.
        if (ziplocksLeft > 0) {
            this.spinSpeed = this.spinnerSpeed1;
            this.spinner.gameObject.renderer.material.color = Color.yellow;
        } else {
            this.spinSpeed = this.spinnerSpeed2;
            this.spinner.gameObject.renderer.material.color = Color.green;
        }
        this.spinner.Rotate(Vector3.up * Time.deltaTime * this.spinSpeed);
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // Only the bike's root object counts, and a dead bike is ignored. The nudge sound is muted
        // on any live contact, even while ziplocks remain and the level does not complete.
        if (other.transform.root.gameObject.name == "FishBike(Clone)") {
            rubberbike rb1 = other.transform.root.gameObject.GetComponent(typeof(rubberbike)) as rubberbike;
            if (!rb1.isAlive) {
                return;
            }
            rb1.nudgeAudioSource.volume = 0;
            gameplayManager gamePlayManager = GameObject.Find("_manager").GetComponent(typeof(gameplayManager)) as gameplayManager;
            int ziplocksLeft = gamePlayManager.ziplockLeft;
            if (ziplocksLeft > 0) {
                return;
            }
            this.levelComplete();
        }
    }

    public virtual void Awake()
    {
        string levelName = levelParser.levelName;
        if (PlayerPrefs.HasKey("lvl" + levelName + "bestTime")) {
            this.bestTime = PlayerPrefs.GetFloat("lvl" + levelName + "bestTime");
        }
    }

    public virtual void levelComplete()
    {
        // Recording is stopped before time is paused. A muteInt of 2 suppresses the finish sound.
        GameObject.Find("_manager").SendMessage("StopRecording");
        print("completed level");
        this.finished = true;
        if (globalManager.muteInt != 2) {
            audio.Play();
        }
        Time.timeScale = 0;
        string levelName = levelParser.levelName;
        GameObject vbh = GameObject.Find("virtualButtonHandler");
        virtualButtonHandlerCS vbhcs;
        // The virtual button handler is optional; when it exists, its state is cleared with
        // resetBools.
        if (vbh) {
            vbhcs = vbh.GetComponent(typeof(virtualButtonHandlerCS)) as virtualButtonHandlerCS;
            vbhcs.resetBools();
        }
        gameplayManager gamePlayManager = GameObject.Find("_manager").GetComponent(typeof(gameplayManager)) as gameplayManager;
        float timeTaken = gamePlayManager.timeTaken;
        string timeToDisplay = gamePlayManager.timeToDisplay;
        // Five is added only while the total is under 1000, so it can pass 1000 once (998 becomes
        // 1003). The next completion then clamps it back to 1000.
        if (PlayerPrefs.GetInt("currency") < 1000) {
            PlayerPrefs.SetInt("currency", PlayerPrefs.GetInt("currency") + 5);
            print("awarded 5 currency for beating level");
        } else {
            print("at max currency");
            PlayerPrefs.SetInt("currency", 1000);
        }
        gamePlayManager.giveCurrency(1);
        gamePlayManager.hideSkipButton();
        // A first completion always counts as a new best. Later runs replace the stored time only
        // when strictly faster: with a best of 42.5, a run of 40.1 is saved, while an equal time
        // keeps the old best and hides the icon.
        if (this.bestTime == 0) {
            this.bestTime = timeTaken;
            PlayerPrefs.SetFloat("lvl" + levelName + "bestTime", timeTaken);
            this.bestTimeToDisplay = timeToDisplay;
            gamePlayManager.showNewBestIcon();
            GameObject.Find("_manager").SendMessage("SaveRecording");
            gamePlayManager.updateLeaderboards(UnityBuiltins.parseInt(levelName));
            print("first time beating lvl! " + this.bestTimeToDisplay);
        } else {
            if (this.bestTime > timeTaken) {
                this.bestTime = timeTaken;
                this.bestTimeToDisplay = gamePlayManager.FormatTime(this.bestTime);
                PlayerPrefs.SetFloat("lvl" + levelName + "bestTime", timeTaken);
                print("new best time! " + this.bestTimeToDisplay);
                GameObject.Find("_manager").SendMessage("SaveRecording", levelName);
                gamePlayManager.showNewBestIcon();
                gamePlayManager.updateLeaderboards(UnityBuiltins.parseInt(levelName));
            } else {
                this.bestTimeToDisplay = gamePlayManager.FormatTime(this.bestTime);
                gamePlayManager.hideNewBestIcon();
            }
        }
        // Progress is never lowered: finishing level 3 raises levelUnlocked to 4 unless it is
        // already higher.
        if (PlayerPrefs.GetInt("levelUnlocked") < UnityBuiltins.parseInt(levelName) + 1) {
            PlayerPrefs.SetInt("levelUnlocked", UnityBuiltins.parseInt(levelName) + 1);
        }
        gamePlayManager.lvlTimeForTwitter = timeToDisplay;
        gamePlayManager.winTimeDisplay.Text = timeToDisplay;
        gamePlayManager.winBestTimeDisplay.Text = this.bestTimeToDisplay;
        gamePlayManager.lvlNumberDisplay.Text = levelName;
        // The panel manager object is looked up by the name panelManger, spelled as it stands.
        UIPanelManager UiPanelManager = GameObject.Find("panelManger").GetComponent(typeof(UIPanelManager)) as UIPanelManager;
        UiPanelManager.BringIn("winPanel");
        GameObject.Find("FishBike(Clone)").SendMessage("SetMenuLocation", 1);
    }

}
