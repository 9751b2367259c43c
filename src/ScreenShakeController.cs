/*
 * Jitters this object's local position for shakeDuration seconds after each Shake call, then
 * returns it to where Start found it.
 */
using UnityEngine;

public class ScreenShakeController : MonoBehaviour
{
    public float shakeIntensity = 1f;
    public float shakeDuration = 0.2f;

    private float shakeTimer;
    private Vector3 originalPos;

    public static ScreenShakeController Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        originalPos = transform.localPosition;
    }

    void Update()
    {
        if (shakeTimer > 0)
        {
            // Offsets stay in the XY plane within 0.1 times the intensity, so the shake is at most
            // 0.1 units at intensity 1.
            Vector3 shakeOffset = Random.insideUnitCircle * shakeIntensity * 0.1f;
            transform.localPosition = originalPos + shakeOffset;
            shakeTimer -= Time.deltaTime;
        }
        else
        {
            transform.localPosition = originalPos;
        }
    }

    public void Shake()
    {
        shakeTimer = shakeDuration;
    }
}
