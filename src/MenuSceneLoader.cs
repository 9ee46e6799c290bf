/*
 * Instantiates menuUI once when this component awakes and keeps the copy in m_Go.
 */
using UnityEngine;


/// <summary>
/// 这个脚本负责加载所谓的“菜单” UI, 所以应该只在代表菜单的场景中使用。
/// </summary>
public class MenuSceneLoader : MonoBehaviour
{
    public GameObject menuUI;

    GameObject m_Go;

    private void Awake()
    {
        if(m_Go == null)
        {
            m_Go = Instantiate(menuUI);
        }
    }
}
