/*
 * Mouse-wheel control of game speed: scrolling up raises Time.timeScale by 0.1, scrolling down
 * lowers it by 0.1, and a TextMeshPro label on the same object shows the value. Quitting restores
 * scale 1 and the default 0.02 s physics step.
 */
using System;
using UnityEngine;

public class AdjustTimeScale : MonoBehaviour
{
    private TMPro.TextMeshProUGUI textMesh;
    void Start()
    {
        textMesh = GetComponent<TMPro.TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            // Up steps stop at 1; the 0.15 check keeps the scale at about 0.1 or above.
            if (Time.timeScale < 1.0f)
                Time.timeScale += 0.1f;
            // Scales the physics step with game speed, so FixedUpdate keeps about the same rate
            // per real second; at scale 0.5 the step is 0.01.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                // Rounding hides float drift from repeated 0.1 steps, such as 0.70000005 shown as
                // 0.7.
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
            }
        }
        else if(Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            if(Time.timeScale >= 0.15f)
                Time.timeScale -= 0.1f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if(textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
            }
        }
    }
    private void OnApplicationQuit()
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
    }
}
