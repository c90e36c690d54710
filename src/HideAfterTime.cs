/*
 * Fades this panel's Image from opaque black and its child Text from opaque white to transparent,
 * then deactivates the object; Start runs it once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HideAfterTime : MonoBehaviour
{
    private void Start()
    {
        FadeOut();
    }
    public void FadeOut()
    {
        StartCoroutine(FadeOutPanel());
    }
    private IEnumerator FadeOutPanel()
    {
        yield return new WaitForSeconds(0.25f);
        // Alpha drops by 0.3 per second, about 3.3 seconds.
        for(float i = 1; i >= 0; i -= Time.deltaTime * 0.3f)
        {
            gameObject.GetComponent<Image>().color = new Color(0, 0, 0, i);
            gameObject.GetComponentInChildren<Text>().color = new Color(1, 1, 1, i);
            yield return null;
        }
        gameObject.SetActive(false);
    }
    
}
