using UnityEngine;
using UnityEngine.UI;

public class JewelUpdate : MonoBehaviour {
    /// <summary>
    /// Static, so it is shared by every label. While it is true, each label rewrites the jewel
    /// count every frame.
    /// </summary>
    public static bool update = true;

	Text textJewel;

    // Use this for initialization
    void Start () {
        textJewel = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update () {
        if (update == true)
        {
            Refresh();
        }
    }
    public void Refresh()
    {
        textJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
    }
}
