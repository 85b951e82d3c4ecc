using System.Collections;
using UnityEngine;

public enum BannerType
{
    QuestProgress
}

/// <summary>
/// A notice shown over the screen that closes itself after a few seconds.
/// </summary>
public class Banner : MonoBehaviour
{
    public float showTime = 3f;

    void Start()
    {
        StartCoroutine(ProcessClose());
    }

    IEnumerator ProcessClose()
    {
        yield return new WaitForSeconds(showTime);
        Destroy(gameObject);
    }
}
