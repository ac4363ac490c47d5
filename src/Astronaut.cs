/*
 * Walks the player figure across the planet toward the direction in m_end. Start sets m_end equal
 * to the spawn point, so the figure stands still until another script changes m_end, and it stops
 * moving once m_eaten is set.
 */
using UnityEngine;

public class Astronaut : MonoBehaviour
{
    public float m_speed = 15.0f;
    public Vector3 m_start;
    public Vector3 m_end;

    public Planet m_planet;

    public bool m_eaten;

    // Use this for initialization
    void Start()
    {
        m_start = new Vector3(0,1,-1);
        m_end = m_start = Vector3.Normalize(m_start);

        transform.localPosition = m_start;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_eaten)
        {
            return;
        }

        Vector3 pos = Vector3.Normalize(transform.localPosition);
        Vector3 targetPos = Vector3.Normalize(m_end);

        float angle = Vector3.Angle(pos, targetPos);
        // The figure stops within 2 degrees of the target; RotateTowards limits each step to
        // m_speed * Time.deltaTime radians.
        if (angle > 2)
        {
            Vector3 newPos = Vector3.RotateTowards(pos, targetPos, m_speed * Time.deltaTime, 0);
            transform.localPosition = newPos;
            transform.localRotation = Quaternion.LookRotation(Vector3.Normalize(targetPos - pos), newPos);
        }

        float height = m_planet.GetHeight(transform.localPosition);
        transform.localPosition = Vector3.Normalize(transform.localPosition) * height;
    }
}
