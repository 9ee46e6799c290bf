/*
 * Cycles the tip strings of a TipsText asset every showTime seconds, starting at asset.startIndex.
 * On disable it stores the next index, so the next showing continues the rotation.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadSceneUI : MonoBehaviour
{
    public float showTime = 3;

    public Text tipsText;

    private float staShowTime;

    public TipsText asset;

    private int index;

    private void OnEnable()
    {
        staShowTime = Time.time;
        index = asset.startIndex;
        tipsText.text = asset.text[asset.startIndex];
    }

    // Update is called once per frame
    void Update()
    {
        float time = Time.time;

        if (time - staShowTime >= showTime)
        {
            int textCount = asset.text.Length;
            staShowTime = time;

            if (index + 1 == textCount)
            {
                index = 0;
            }
            else
            {
                index++;
            }

            tipsText.text = asset.text[index];
        }
    }

    private void OnDisable()
    {
        // For example, with 4 texts and index 3, the next start is (3 + 1) % 4 = 0.
        asset.startIndex = (index + 1) % asset.text.Length;
    }
}
