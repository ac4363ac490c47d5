/*
 * Moves an enemy over the planet's surface as a direction from the planet's centre. It patrols
 * between two points, chases the astronaut when within m_chaseAngle degrees of it, and sets the
 * astronaut's m_eaten flag when within m_eatAngle degrees. Each frame it turns by a limited angle,
 * then snaps to the terrain height from Planet.
 */
using UnityEngine;

public class Alien : MonoBehaviour
{
    public float m_speed = 1.0f;

    public float m_chaseAngle = 10.0f;

    public float m_eatAngle = 2.0f;

    public Vector3 m_start;
    public Vector3 m_end;

    public Planet m_planet;
    public Astronaut m_astronaut;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (m_astronaut.m_eaten)
        {
            return;
        }

        Vector3 pos = Vector3.Normalize(transform.localPosition);
        Vector3 targetPos = Vector3.Normalize(m_astronaut.transform.localPosition);

        float angle = Vector3.Angle(pos, targetPos);
        if (angle > m_chaseAngle)
        {
            targetPos = Vector3.Normalize(m_end);
        }
        else
        {
            if (angle <= m_eatAngle)
            {
                m_astronaut.m_eaten = true;
            }
        }

        // Within 2 degrees of the target the endpoints swap, so the patrol runs back and forth
        // between m_start and m_end.
        if (Vector3.Angle(pos, targetPos) < 2)
        {
            Vector3 temp = m_start;
            m_start = m_end;
            m_end = temp;
        }

        targetPos = Vector3.RotateTowards(pos, targetPos, m_speed * Time.deltaTime, 0);

        float height = m_planet.GetHeight(targetPos);
        transform.localPosition = Vector3.Normalize(targetPos) * height;
        transform.localRotation = Quaternion.LookRotation(Vector3.Normalize(m_end - Vector3.Normalize(targetPos)), Vector3.Normalize(targetPos));
    }
}
