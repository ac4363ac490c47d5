/*
 * Runs the whole game as a state machine in Update: the menu, the ship's flight, planet generation
 * with trees, collectible pieces, an astronaut and four aliens, then the crash and landing and
 * play. Play ends either in a loss screen that returns to the menu, or in a take-off that loops
 * back to Loading for a new planet. Every transition sets m_state and resets m_stateTimer to zero,
 * so each state times its own animation from zero. Objects spawned in Loading are kept in lists
 * and in m_astronaut, and are destroyed when the round ends. Start must run first, since Loading
 * uses m_planetScript.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// States mostly run in declared order; GamePlay branches either to Eaten, EatenLost and then
    /// Menu, or to TakingOff and then back to Loading.
    /// </summary>
    public enum STATE
    {
        Menu,
        MenuTransitionOut,
        Loading,
        Loaded,
        ShipBreakingUp,
        AstronautLanding,
        GamePlay,
        Eaten,
        EatenLost,
        TakingOff,
    }

    public GameObject m_breakingShip;
    public ParticleSystem m_breakingShipParticles;

    public ParticleSystem m_tinyShipParticles;

    public ParticleSystem m_shipParticles;

    public Texture m_nowWhatTexture;
    /// <summary>
    /// One of these is picked at random for the dialog shown in Loaded on every visit after the
    /// first.
    /// </summary>
    public Texture[] m_dialogTextures;
    public MeshFilter m_dialogQuad;
    public MeshFilter m_loseQuad;

    public GameObject m_debugSphere;

    public AudioClip m_menuMusic;
    /// <summary>
    /// Index 1 plays from the end of the menu flight until landing ends, and index 0 plays during
    /// play, so at least two clips are needed.
    /// </summary>
    public AudioClip[] m_gameMusic;

    /// <summary>
    /// Played looped on the main audio source while the astronaut is being eaten.
    /// </summary>
    public AudioClip m_alienEatSound;
    public AudioClip m_collectSound;

    public GameObject m_astronautPrefab;
    /// <summary>
    /// The astronaut instance for the current round, parented to the planet and destroyed when the
    /// round ends.
    /// </summary>
    private GameObject m_astronaut;
    public Transform m_tinyShip;

    private STATE m_state = STATE.Menu;
    /// <summary>
    /// Seconds spent in the current state. Update adds Time.deltaTime before the switch, so the
    /// first frame after a reset reads one frame's time, not zero.
    /// </summary>
    private float m_stateTimer = 0.0f;

    public GameObject m_ship;
    public Transform m_shakeyShip;

    public GameObject m_planet;

    public GameObject m_alienPrefab;

    private Planet m_planetScript;

    public MeshRenderer m_menuPlane;
    public MeshRenderer m_starFieldPlane;

    /// <summary>
    /// Indexed by piece number, so these arrays and m_pieceModels need at least five entries, the
    /// most SpawnMissingPieces makes.
    /// </summary>
    public Texture[] m_missingPieceTextures;
    public Texture[] m_foundPieceTextures;

    public GameObject[] m_pieceModels;

    /// <summary>
    /// Pieces of the current round, filled in Loading and emptied by ClearPieces when the round
    /// ends.
    /// </summary>
    private List<MissingPiece> m_missingPieces = new List<MissingPiece>();

    /// <summary>
    /// The four aliens spawned in Loading, destroyed at the end of each round.
    /// </summary>
    private List<GameObject> m_aliens = new List<GameObject>();

    public List<GameObject> m_plants = new List<GameObject>();
    public GameObject[] m_greenPlants;
    public GameObject[] m_purplePlants;

    private bool m_mouseDown = false;
    /// <summary>
    /// Press position, used to tell a click from a drag; m_prevMousePosition is the previous
    /// frame's position, used for drag deltas.
    /// </summary>
    private Vector3 m_mouseDownPosition;
    private Vector3 m_prevMousePosition;

    /// <summary>
    /// Scales touch drags only; mouse drags rotate one degree per pixel.
    /// </summary>
    public float m_planetRotateSpeed = 1.0f;

    /// <summary>
    /// Menu sets this true, so the first Loaded visit after the menu shows m_nowWhatTexture. Loaded
    /// then clears it, so a visit reached through TakingOff shows a random dialog instead.
    /// </summary>
    private bool m_firstTime = true;
    
    public STATE State
    {
        get
        {
            return m_state;
        }
    }

    // Use this for initialization
    void Start ()
    {
        this.audio.clip = m_menuMusic;
        this.audio.Play();
        m_planetScript = m_planet.GetComponent<Planet>();
    }

    /// <summary>
    /// Planet types 0 and 1 get 2 or 3 plants, since the integer Random.Range excludes its upper
    /// bound. Type 0 uses the green set and type 1 the purple set, and a coin flip picks entry 0 or
    /// 1. Other planet types get no plants.
    /// </summary>
    private void SpawnTrees()
    {
        if (m_planetScript.m_planetType < 2)
        {
            int numTrees = UnityEngine.Random.Range(2, 4);
            for (int i = 0; i < numTrees; ++i)
            {
                int treeType = UnityEngine.Random.value <= 0.5f ? 0 : 1;
                GameObject newObj = Instantiate(m_planetScript.m_planetType == 0 ? m_greenPlants[treeType] : m_purplePlants[treeType], Vector3.zero, Quaternion.identity) as GameObject;
                newObj.transform.parent = m_planet.transform;
                // Each plant goes in a random unit direction at the terrain height there. Its up
                // is the surface normal, and its forward is a tangent from the cross product with
                // world up.
                Vector3 pos = Random.onUnitSphere;
                Vector3 up = Vector3.Cross(pos, Vector3.up);
                newObj.transform.localPosition = pos * m_planetScript.GetHeight(pos);
                newObj.transform.localRotation = Quaternion.LookRotation(up, pos);
                m_plants.Add(newObj);
            }
        }
    }

    /// <summary>
    /// Destroys every spawned plant and empties the list, so the next SpawnTrees starts fresh.
    /// </summary>
    private void ClearTrees()
    {
        foreach (GameObject go in m_plants)
        {
            Destroy(go);
        }
        m_plants.Clear();
    }

    private void SpawnMissingPieces()
    {
        // Spawns 1 to 5 pieces, since the upper bound is excluded; piece i uses entry i of each
        // texture and model array.
        int numPieces = UnityEngine.Random.Range(1, 6);
        for (int i = 0; i < numPieces; ++i)
        {
            MissingPiece mp = new MissingPiece();
            mp.location = Random.onUnitSphere;
            // Stored in planet-local space, 0.05 above the terrain height in that direction.
            mp.location = mp.location * (m_planetScript.GetHeight(mp.location) + 0.05f);
            mp.found = false;
            mp.foundImage = m_foundPieceTextures[i];
            mp.missingImage = m_missingPieceTextures[i];
            mp.piece = Instantiate(m_pieceModels[i], Vector3.zero, Quaternion.identity) as GameObject;
            mp.piece.transform.parent = m_planet.transform;
            mp.piece.transform.localPosition = mp.location;
            m_missingPieces.Add(mp);
        }
    }

    private void ClearPieces()
    {
        foreach(MissingPiece mp in m_missingPieces)
        {
            // Found pieces already had their model destroyed and set to null in CheckPieces.
            if (mp.piece != null)
            {
                Destroy(mp.piece);
            }
        }
        m_missingPieces.Clear();
    }

    /// <summary>
    /// Collects any unfound piece within 8 degrees of the astronaut, as seen from the planet
    /// centre, destroying its model and playing the collect sound. Returns true only when no piece
    /// is left unfound after this pass, so a piece found this frame still counts as complete. An
    /// empty list returns true.
    /// </summary>
    private bool CheckPieces()
    {
        bool complete = true;
        for (int i = 0; i < m_missingPieces.Count; ++i)
        {
            MissingPiece mp = m_missingPieces[i];
            if (!mp.found)
            {
                float angle = Vector3.Angle(Vector3.Normalize(mp.location), Vector3.Normalize(m_astronaut.transform.localPosition));
                if (angle < 8)
                {
                    mp.found = true;
                    Destroy(mp.piece);
                    mp.piece = null;
                    // MissingPiece is a struct, so the changed copy is written back by index.
                    m_missingPieces[i] = mp;
                    this.audio.PlayOneShot(m_collectSound);
                }
                else 
                {
                    complete = false;
                }
            }
        }
        return complete;
    }

	// Update is called once per frame
	void Update ()
    {
        // Advanced once per frame in every state; each case compares it against its own durations.
        m_stateTimer += Time.deltaTime;
        switch (m_state)
        {
            case STATE.Menu:
                m_firstTime = true;
                if (!m_shipParticles.isPlaying)
                {
                    m_shipParticles.Play();
                }
                m_starFieldPlane.renderer.material.mainTextureOffset = new Vector2(Time.time, 0);
                // A mouse press or the start of a touch leaves the menu.
                if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                {
                    m_state = STATE.MenuTransitionOut;
                    m_stateTimer = 0.0f;
                }
                break;
            case STATE.MenuTransitionOut:
                m_starFieldPlane.renderer.material.mainTextureOffset = new Vector2(Time.time, 0);
                // The ship slides from x 0 to x 20 over 5 seconds; at 2.5 s it is at x 10.
                m_ship.transform.localPosition = new Vector3((m_stateTimer / 5.0f) * 20.0f, 4, 10.75f);
                if (m_stateTimer >= 5.0f)
                {
                    m_state = STATE.Loading;
                    m_stateTimer = 0.0f;
                    // Reaching 5 s hides the menu and starts music clip 1.
                    m_menuPlane.enabled = false;
                    this.audio.clip = m_gameMusic[1];
                    this.audio.Play();
                }
                break;
            case STATE.Loading:
                m_starFieldPlane.renderer.material.mainTextureOffset = new Vector2(Time.time * 5, 0);
                // The ship enters from x -20 and reaches x 0 at 2.5 s, then holds there until the
                // 4 s mark.
                if (m_stateTimer < 2.5f)
                {
                    m_ship.transform.localPosition = new Vector3(-20 + (m_stateTimer / 2.5f) * 20, 4, 10.75f);
                }
                else
                {
                    if (m_stateTimer > 4.0f)
                    {
                        m_stateTimer = 0.0f;
                        m_state = STATE.Loaded;

                        // The planet is generated before trees, pieces, the astronaut and the
                        // aliens are placed, because all of them read its GetHeight.
                        m_planetScript.Generate();

                        m_ship.GetComponent<AudioSource>().Play();

                        SpawnTrees();
                        SpawnMissingPieces();
                        // Music is lowered while the ship's own audio plays; AstronautLanding
                        // restores full volume.
                        this.audio.volume = 0.25f;
                        m_astronaut = Instantiate(m_astronautPrefab) as GameObject;
                        m_astronaut.transform.parent = m_planet.transform;
                        // Astronaut.Start later places it at its own spawn point, so here it only
                        // needs its planet reference.
                        m_astronaut.transform.localPosition = Vector3.zero;
                        m_astronaut.transform.localRotation = Quaternion.identity;
                        m_astronaut.transform.localScale = new Vector3(1, 1, 1);
                        m_astronaut.GetComponent<Astronaut>().m_planet = m_planetScript;

                        GameObject alien = Instantiate(m_alienPrefab) as GameObject;
                        alien.transform.parent = m_planet.transform;
                        alien.transform.localPosition = Vector3.zero;
                        alien.transform.localRotation = Quaternion.identity;
                        alien.transform.localScale = new Vector3(1, 1, 1);
                        Alien alienScript = alien.GetComponent<Alien>();
                        alienScript.m_astronaut = m_astronaut.GetComponent<Astronaut>();
                        // The chained assignment puts the alien and its m_start at the same unit
                        // point. m_end lies 45 degrees away, here (0.707, 0, 0.707), and
                        // Alien.Update lifts the alien onto the terrain.
                        alienScript.m_start = alien.transform.localPosition = new Vector3(1, 0, 0);
                        alienScript.m_end = Vector3.Normalize(new Vector3(1, 0, 1));
                        alienScript.m_planet = m_planetScript;
                        m_aliens.Add(alien);

                        alien = Instantiate(m_alienPrefab) as GameObject;
                        alien.transform.parent = m_planet.transform;
                        alien.transform.localPosition = Vector3.zero;
                        alien.transform.localRotation = Quaternion.identity;
                        alien.transform.localScale = new Vector3(1, 1, 1);
                        alienScript = alien.GetComponent<Alien>();
                        alienScript.m_astronaut = m_astronaut.GetComponent<Astronaut>();
                        // The other three aliens repeat this from (-1,0,0), (0,0,-1) and (0,0,1),
                        // each patrolling 45 degrees toward its own m_end.
                        alienScript.m_start = alien.transform.localPosition = new Vector3(-1, 0, 0);
                        alienScript.m_end = Vector3.Normalize(new Vector3(-1, 0, -1));
                        alienScript.m_planet = m_planetScript;
                        m_aliens.Add(alien);

                        alien = Instantiate(m_alienPrefab) as GameObject;
                        alien.transform.parent = m_planet.transform;
                        alien.transform.localPosition = Vector3.zero;
                        alien.transform.localRotation = Quaternion.identity;
                        alien.transform.localScale = new Vector3(1, 1, 1);
                        alienScript = alien.GetComponent<Alien>();
                        alienScript.m_astronaut = m_astronaut.GetComponent<Astronaut>();
                        alienScript.m_start = alien.transform.localPosition = new Vector3(0, 0, -1);
                        alienScript.m_end = Vector3.Normalize(new Vector3(0, -1, -1));
                        alienScript.m_planet = m_planetScript;
                        m_aliens.Add(alien);

                        alien = Instantiate(m_alienPrefab) as GameObject;
                        alien.transform.parent = m_planet.transform;
                        alien.transform.localPosition = Vector3.zero;
                        alien.transform.localRotation = Quaternion.identity;
                        alien.transform.localScale = new Vector3(1, 1, 1);
                        alienScript = alien.GetComponent<Alien>();
                        alienScript.m_astronaut = m_astronaut.GetComponent<Astronaut>();
                        alienScript.m_start = alien.transform.localPosition = new Vector3(0, 0, 1);
                        alienScript.m_end = Vector3.Normalize(new Vector3(0, 1, 1));
                        alienScript.m_planet = m_planetScript;
                        m_aliens.Add(alien);
                    }
                }
                break;
            case STATE.Loaded:
                m_starFieldPlane.renderer.material.mainTextureOffset = new Vector2(Time.time * 1.5f, 0);
                // After 1 s the ship flies from x 0 to x 20, reaching it at the 5 s mark.
                if (m_stateTimer > 1.0f)
                {
                    m_ship.transform.localPosition = new Vector3(((m_stateTimer - 1.0f) / 4.0f) * 20.0f, 4, 10.75f);
                    // Checking renderer.enabled picks and shows the dialog only once per visit.
                    if (!m_dialogQuad.renderer.enabled)
                    {
                        if (m_firstTime)
                        {
                            m_dialogQuad.renderer.material.SetTexture("_MainTex", m_nowWhatTexture);
                        }
                        else
                        {
                            m_dialogQuad.renderer.material.SetTexture("_MainTex", m_dialogTextures[Random.Range(0, m_dialogTextures.Length)]);
                        }
                        m_dialogQuad.renderer.enabled = true;
                        m_firstTime = false;
                    }
                }
                    // The small ship wobbles up to 10 degrees either side of 270 degrees on z for
                    // the whole state.
                    m_shakeyShip.localRotation = Quaternion.AngleAxis(270 + Mathf.Cos(Time.time * 20) * Mathf.Sin(Time.time * 15) * 10, new Vector3(0, 0, 1));
                    if (m_stateTimer > 5.0f)
                    {
                        m_stateTimer = 0.0f;
                        m_state = STATE.ShipBreakingUp;
                        m_dialogQuad.renderer.enabled = false;
                        // Moves the whole ship off to x 100 while its breaking version and
                        // particles take over.
                        m_ship.transform.localPosition = new Vector3(100, 0, 0);
                        if (m_shipParticles.isPlaying)
                        {
                            m_shipParticles.Stop();
                        }
                        if (!m_breakingShipParticles.isPlaying)
                        {
                            m_breakingShipParticles.Play();
                        }
                    }

                    break;
            case STATE.ShipBreakingUp:

                // For 4 s the wreck slides from (-1,-1,0) toward the origin with t = timer/5, so
                // it reaches (-0.2,-0.2,0) at 4 s and never the origin.
                if (m_stateTimer < 4)
                {
                    m_breakingShip.transform.rotation = Quaternion.Euler(0, 0, -45);
                    m_breakingShip.transform.position = Vector3.Lerp(new Vector3(-1, -1, 0), Vector3.zero, m_stateTimer / 5);
                }
                else
                {
                    // In the last second it blends from that path toward (0,-1,0) and turns from
                    // -45 to -80 degrees on z, using t = timer - 4; at 5 s it is at (0,-1,0).
                    m_breakingShip.transform.position = Vector3.Lerp(Vector3.Lerp(new Vector3(-1, -1, 0), Vector3.zero, m_stateTimer / 5), new Vector3(0, -1, 0), m_stateTimer - 4);
                    m_breakingShip.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, -45), Quaternion.Euler(0, 0, -80), m_stateTimer - 4);
                }

                if (m_breakingShipParticles.isPlaying && m_stateTimer > 3)
                {
                    m_breakingShipParticles.Stop();
                }

                // After 5 s the ship's engine audio stops and the planet starts to rise.
                if (m_stateTimer > 5)
                {
                    m_stateTimer = 0;
                    m_ship.GetComponent<AudioSource>().Stop();
                    m_state = STATE.AstronautLanding;
                }
                break;
            case STATE.AstronautLanding:
                m_starFieldPlane.renderer.material.mainTextureOffset = new Vector2(0, Time.time * -0.5f);
                // The planet rises from y -3 to y 0 over 4 s, so at 2 s y is -1.5. Min holds it at
                // 0 if a frame overshoots.
                m_planet.transform.position = new Vector3(0, -3 + (Mathf.Min(m_stateTimer, 4.0f) / 4.0f) * 3.0f, -0.3f);
                if (m_stateTimer > 4.0f)
                {
                    m_stateTimer = 0;
                    m_state = STATE.GamePlay;
                    // Clears a press flag that may remain from an earlier round, so the planet
                    // does not turn before a new press.
                    m_mouseDown = false;
                    this.audio.volume = 1.0f;
                    this.audio.clip = m_gameMusic[0];
                    this.audio.Play();
                }
                break;
            case STATE.GamePlay:
                // Being eaten is checked before collection, so if both happen in one frame the
                // round is lost.
                if (m_astronaut.GetComponent<Astronaut>().m_eaten)
                {
                    this.audio.clip = m_alienEatSound;
                    this.audio.loop = true;
                    this.audio.Play();
                    m_state = STATE.Eaten;
                    m_stateTimer = 0.0f;
                }
                else if(CheckPieces())
                {
                    m_state = STATE.TakingOff;
                    m_stateTimer = 0.0f;
                    // The pieces are cleared here; TakingOff clears the remaining round objects.
                    ClearPieces();
                }
                else
                {
                    // Parks the ship far from the scene at (100,100,100) on every play frame.
                    m_ship.transform.localPosition = new Vector3(100, 100, 100);

                    if (Input.GetMouseButtonDown(0))
                    {
                        m_mouseDown = true;
                        m_mouseDownPosition = m_prevMousePosition = Input.mousePosition;
                    }

                    if (m_mouseDown)
                    {
                        Vector3 mouseDelta = Input.mousePosition - m_prevMousePosition;
                        // A drag turns the planet about its own centre: horizontal movement turns
                        // it around world up, and vertical movement around world x, one degree per
                        // pixel.
                        m_planet.transform.RotateAround(m_planet.transform.position, Vector3.up, -mouseDelta.x);
                        m_planet.transform.RotateAround(m_planet.transform.position, new Vector3(1, 0, 0), mouseDelta.y);
                        m_prevMousePosition = Input.mousePosition;
                    }

                    if (Input.GetMouseButtonUp(0))
                    {
                        m_mouseDown = false;
                    }

                    if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        Vector2 deltaPos = Input.GetTouch(0).deltaPosition;
                        m_planet.transform.RotateAround(m_planet.transform.position, Vector3.up, -deltaPos.x * m_planetRotateSpeed);
                        m_planet.transform.RotateAround(m_planet.transform.position, new Vector3(1, 0, 0), deltaPos.y * m_planetRotateSpeed);
                    }

                    // A release within about 3.16 pixels of the press (squared distance under 10)
                    // counts as a click rather than a drag.
                    if (Input.GetMouseButtonUp(0) && Vector3.SqrMagnitude(Input.mousePosition - m_mouseDownPosition) < 10.0f)
                    {
                        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit))
                        {
                            // Only direction matters since the astronaut normalizes m_end; it is
                            // taken from the planet's centre, relative to the planet's rotation.
                            m_astronaut.GetComponent<Astronaut>().m_end = m_planet.transform.InverseTransformDirection(hit.point - m_planet.transform.position);
                        }
                    }

                    // A finished single tap retargets the astronaut the same way a mouse click
                    // does.
                    if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended && Input.GetTouch(0).tapCount == 1)
                    {
                        Ray ray = camera.ScreenPointToRay(Input.GetTouch(0).position);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit))
                        {
                            m_astronaut.GetComponent<Astronaut>().m_end = m_planet.transform.InverseTransformDirection(hit.point - m_planet.transform.position);
                        }
                    }
                   
                }
                break;
            case STATE.Eaten:
                {
                    // The looped eat sound runs for 2.5 s before the loss screen.
                    if (m_stateTimer > 2.5f)
                    {
                        this.audio.Stop();
                        m_stateTimer = 0;
                        m_state = STATE.EatenLost;
                    }
                }
                break;
            case STATE.EatenLost:
                {
                    m_loseQuad.renderer.enabled = true;
                    if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                    {
                        // Restores the menu layout, then destroys every round object. The planet
                        // goes back to y -3, where landing starts, its rotation is cleared, and
                        // the ship returns to its menu position.
                        m_menuPlane.enabled = true;
                        m_planet.transform.position = new Vector3(0, -3, -0.3f);
                        m_planet.transform.rotation = Quaternion.identity;
                        m_ship.transform.localPosition = new Vector3(0, 4, 10.75f);
                        m_shakeyShip.localRotation = Quaternion.AngleAxis(270, new Vector3(0, 0, 1));
                        m_state = STATE.Menu;
                        m_stateTimer = 0;
                        ClearPieces();
                        ClearTrees();
                        m_loseQuad.renderer.enabled = false;
                        this.audio.clip = m_menuMusic;
                        this.audio.Play();
                        foreach (GameObject go in m_aliens)
                        {
                            Destroy(go);
                        }
                        m_aliens.Clear();
                        Destroy(m_astronaut);
                    }
                }
                break;
            case STATE.TakingOff:
                if (!m_tinyShipParticles.isPlaying)
                {
                    m_tinyShipParticles.Play();
                }
                // For the first 0.5 s only the take-off particles play. After that the planet
                // sinks from y 0 to y -3 over 3 s while the star field scrolls.
                if (m_stateTimer > 0.5f)
                {
                    m_starFieldPlane.renderer.material.mainTextureOffset = new Vector2(0, Time.time * 0.5f);
                    m_planet.transform.position = new Vector3(0, (Mathf.Min(m_stateTimer - 0.5f, 3.0f) / 3.0f) * (-3.0f), -0.3f);
                }

                m_tinyShip.rotation = Quaternion.identity;
                // The tiny ship rises 5 units above the astronaut over 3.5 s, starting at the 0.5
                // s mark, so at 2.25 s t is 0.5. Max keeps t at 0 before the 0.5 s mark.
                m_tinyShip.position = Vector3.Lerp(m_astronaut.transform.position, m_astronaut.transform.position + (Vector3.up * 5), Mathf.Max(0,(m_stateTimer - 0.5f) / 3.5f));
                // At 4 s the planet has reached y -3, and the state returns to Loading, which
                // generates a fresh planet and round; pieces were already cleared when GamePlay
                // ended.
                if (m_stateTimer > 4.0f)
                {
                    m_stateTimer = 0.0f;
                    m_state = STATE.Loading;
                    m_tinyShipParticles.Stop();
                    m_shipParticles.Play();
                    m_tinyShip.localPosition = new Vector3(100, 100, 100);
                    m_shakeyShip.localRotation = Quaternion.AngleAxis(270, new Vector3(0, 0, 1));
                    m_planet.transform.rotation = Quaternion.identity;
                    this.audio.clip = m_gameMusic[1];
                    this.audio.Play();
                    ClearTrees();
                    foreach (GameObject go in m_aliens)
                    {
                        Destroy(go);
                    }
                    m_aliens.Clear();
                    Destroy(m_astronaut);
                }
                break;
        }
	}

    /// <summary>
    /// Draws the piece icons only during play, using the found or missing texture for each piece.
    /// Slots 0 to 2 run down the left at x 10 and slots 3 to 5 at x 914, each a fixed 100-pixel
    /// square. Indexes past 5 draw nothing.
    /// </summary>
    void OnGUI()
    {
        if (m_state == STATE.GamePlay)
        {
            int index = 0;
            foreach (MissingPiece mp in m_missingPieces)
            {
                Texture tex = mp.found ? mp.foundImage : mp.missingImage;
                switch (index)
                {
                    case 0:
                        GUI.DrawTexture(new Rect(10, 20, 100, 100), tex);
                        break;
                    case 1:
                        GUI.DrawTexture(new Rect(10, 160, 100, 100), tex);
                        break;
                    case 2:
                        GUI.DrawTexture(new Rect(10, 300, 100, 100), tex);
                        break;
                    case 3:
                        GUI.DrawTexture(new Rect(914, 20, 100, 100), tex);
                        break;
                    case 4:
                        GUI.DrawTexture(new Rect(914, 160, 100, 100), tex);
                        break;
                    case 5:
                        GUI.DrawTexture(new Rect(914, 300, 100, 100), tex);
                        break;
                }
                index++;
            }
        }
    }
}
