/*
 * Asset holding a list of tip strings with a starting index.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "Tips", menuName = "Text/Tips")]
public class TipsText : ScriptableObject
{
    public int startIndex;
    public string[] text;
}
