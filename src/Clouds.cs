using UnityEngine;

/// <summary>
/// Moves along its own right axis every frame and snaps back to the cloudReset pose every delay
/// seconds.
/// </summary>
public class Clouds : MonoBehaviour
{
    public GameObject cloudReset;
    public float speed = 7;
    public float delay = 13;

    // Use this for initialization
    void Start()
    {
        InvokeRepeating("DelayedReset", delay, delay);
    }

    // Update is called once per frame
    void Update()
    {
        // Translate defaults to local space, so Vector3.right is the cloud's own right axis.
        transform.Translate(Vector3.right * Time.deltaTime * speed);
    }

    // Reset clouds with a delay
    public void DelayedReset()
    {
        transform.SetPositionAndRotation(cloudReset.transform.position, cloudReset.transform.rotation);
    }
}
