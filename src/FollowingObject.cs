/*
 * Each frame adds the gap to targetObject times speed to a stored velocity, scales that velocity
 * by attenuation and then by deltaTime, and moves followerObject by the result.
 */
using UnityEngine;

public class FollowingObject : MonoBehaviour
{
    Vector3 velocity;

    void Awake()
    {
    }

    void Start()
    {
    }

    public Transform followerObject;
    public Transform targetObject;

    public float speed = 10;
    public float attenuation = 0.5f; // 減衰


    void Update()
    {
        velocity += (targetObject.position - followerObject.position) * speed;
        velocity *= attenuation;

        followerObject.position += (velocity *= Time.deltaTime);
    }
}
