using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
public class EndGameQuickPingController : UIController
{
    public GameObject quickPing;
    public TextMeshProUGUI plusLabelText;
    public float secondsToWait;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        // The label alpha is set near zero here, so the later cross-fade starts from almost
        // invisible.
        GameObject plusLabelGameObject = plusLabelText.gameObject;

        // Make invisible top level objects.
        quickPing.SetActive(false);

        // Make invisible sub-level objects.
        plusLabelGameObject.GetComponent<CanvasRenderer>().SetAlpha(0.01f);

        // The delay restarts on every enable. OnDisable stops a pending run, so a hidden ping
        // never pops in.
        StartCoroutine(StartAnimation());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(secondsToWait);
        Animate();
    }

    private void Animate()
    {
        // Make visible top level objects.
        quickPing.SetActive(true);

        // Fades to full alpha over one second. The third argument ignores Time.timeScale.
        plusLabelText.CrossFadeAlpha(1f, 1f, true);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
