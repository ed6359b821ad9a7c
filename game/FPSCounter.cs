/*
 * Measures frame rate over fixed intervals and shows it on the attached SpriteText. Each frame,
 * Update adds timeScale/deltaTime to a sum. When the interval runs out, it turns that sum into an
 * interval average and folds it into a running mean and a lowest-seen value. It then writes the
 * text and starts a new interval. Setting the static refresh flag clears the running mean on the
 * next Update.
 */
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 168

[System.Serializable]
public class FPSCounter : MonoBehaviour
{
    public bool showBetaBuild = true;
    public float updateInterval = 0.5f;
    
    public int avgIndex;
    public float avgTotal;
    public float avgFPS;
    
    public static bool refresh;
    
    private float accum; // FPS accumulated over the interval
    private int frames; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    public SpriteText actualText;
    public string currentFPS;
    public float recordLow = 100.0f;
    
    public void Start()
    {
        actualText = GetComponent(typeof(SpriteText)) as SpriteText;
        timeleft = updateInterval;
    }
    
    public virtual void reset()
    {
        refresh = false;
        avgIndex = 0;
        avgTotal = 0;
    }
    
    public void Update()
    {
    // Defaults to true, so nothing is measured until this is switched off.
    if (showBetaBuild) return;
    if (refresh)
       {
           reset();
       }
        timeleft -= Time.deltaTime;
        // Example: 30 frames at deltaTime 1/60 with timeScale 1 sum to 1800, giving 1800/30 = 60
        // FPS.
        accum += (Time.timeScale)/Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0f )
        {
            if (((accum/frames) >= recordLow || (accum/frames) <= 0) == false)
                recordLow = (accum/frames);
    
            avgTotal += accum/frames;
            ++avgIndex;
    
            avgFPS = avgTotal/avgIndex;
            
            currentFPS = string.Empty + (accum/frames).ToString("f2");
            
			actualText.Text = "DEBUG -" + "\n" + "FPS:" + currentFPS + "\n" + "AVG:" + avgFPS.ToString("f2");

			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
