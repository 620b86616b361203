/*
 * Drives one spawned character. On start it hides every accessory, colors the shirt and pants from
 * nine preset colors and picks a headwear piece. Every two seconds it removes itself if it is
 * farther than 150 units from the object tagged Player. The limb colliders stay off while the
 * Animator moves the body by root motion. A hard collision or a trigger tagged Nado switches it to
 * a ragdoll, and two limbs are blown away from the impact point.
 */
using UnityEngine;
using UnityEngine.UI;

public class playerCtrl : MonoBehaviour
{

    public GameObject T;
    /// <summary>
    /// Center of the explosion force in the ragdoll methods, set by the trigger handler or to the
    /// player position just before use.
    /// </summary>
    Vector3 KillerSpot;

    private Animator Anim;
    private Rigidbody RB;

    /// <summary>
    /// Limb colliders, each with its own Rigidbody, kept disabled by DisableColls until a ragdoll
    /// method enables them.
    /// </summary>
    public BoxCollider B1;
    public BoxCollider B2;
    public SphereCollider S1;
    public CapsuleCollider C1;
    public CapsuleCollider C2;
    public CapsuleCollider C3;
    public CapsuleCollider C4;
    public CapsuleCollider C5;
    public CapsuleCollider C6;
    public CapsuleCollider C7;
    public CapsuleCollider C8;
    private Rigidbody BRB;

    private bool dead;
    public AudioClip Rag;
    private LayerMask grnd;
    private bool runBack = false;
    private bool canSwing = false;


    private Camera Cam;

    private SkinnedMeshRenderer Body;
    public GameObject C;
    public GameObject Sword;
    public GameObject Saber;
    public GameObject Hat;
    public GameObject Horns;
    public GameObject Wiz;
    public GameObject Cage;
    public GameObject Santa;

    private GameObject Player;

    // Use this for initialization
    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        Sword.SetActive(false);
        Saber.SetActive(false);
        Hat.SetActive(false);
        Horns.SetActive(false);
        Wiz.SetActive(false);
        Cage.SetActive(false);
        Santa.SetActive(false);

        GetComponent<Animator>().applyRootMotion = true;
        // A mask with only bit 8 set, which selects layer 8.
        grnd = 1 << 8;
        // Body must be found before cShirt and cPants below, which write its materials; without a
        // child named Cube this line throws.
        Body = transform.FindChild("Cube").GetComponent<SkinnedMeshRenderer>();
        Cam = Camera.main;
        DisableColls();
        Anim = GetComponent<Animator>();
        RB = GetComponent<Rigidbody>();
        // Random.Range with int bounds excludes the maximum, so each call picks 0 to 8, one of the
        // nine colors in cShirt and cPants.
        cShirt(UnityEngine.Random.Range(0, 9));
        cPants(UnityEngine.Random.Range(0, 9));
        PickHat();
        BRB = S1.GetComponent<Rigidbody>();

        // The distance check runs two seconds after start and then every two seconds, called by
        // method name.
        InvokeRepeating("DCheck", 2.0f, 2.0f);

    }

    /// <summary>
    /// Range(0, 6) gives 0 to 5. Values 1 to 5 each show one headwear piece and hide the rest,
    /// while 0 calls nothing, so whatever is already showing stays (none right after Start).
    /// </summary>
    void PickHat()
    {
        int Ran = UnityEngine.Random.Range(0, 6);
        if (Ran == 1)
        {
            TurnHat();
        }
        if (Ran == 2)
        {
            TurnCage();
        }
        if (Ran == 3)
        {
            TurnSanta();
        }
        if (Ran == 4)
        {
            TurnWiz();
        }
        if (Ran == 5)
        {
            TurnHorns();
        }
    }

    /// <summary>
    /// Destroys this character once it is more than 150 units from the player; Player must still
    /// exist, since its transform is read on each call.
    /// </summary>
    void DCheck()
    {
        if (Vector3.Distance(transform.position, Player.transform.position) > 150.0f)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Rerolls shirt, pants and headwear the same way Start does, and leaves the sword and saber as
    /// they are.
    /// </summary>
    void Change()
    {
        cShirt(UnityEngine.Random.Range(0, 9));
        cPants(UnityEngine.Random.Range(0, 9));
        PickHat();
    }

    void TurnSword()
    {
        Saber.SetActive(false);
        Sword.SetActive(true);
    }
    void TurnSaber()
    {
        Sword.SetActive(false);
        Saber.SetActive(true);
    }

    /// <summary>
    /// Shows only the hat among the five headwear pieces and gives it the body's second material,
    /// the one cPants colors, so the hat matches the pants.
    /// </summary>
    void TurnHat()
    {
        Hat.SetActive(true);
        Horns.SetActive(false);
        Santa.SetActive(false);
        Wiz.SetActive(false);
        Cage.SetActive(false);
        Hat.GetComponent<MeshRenderer>().material = transform.FindChild("Cube").GetComponent<SkinnedMeshRenderer>().materials[1];
    }

    void TurnHorns()
    {
        Horns.SetActive(true);
        Santa.SetActive(false);
        Wiz.SetActive(false);
        Cage.SetActive(false);
        Hat.SetActive(false);
    }
    void TurnCage()
    {
        Horns.SetActive(false);
        Santa.SetActive(false);
        Wiz.SetActive(false);
        Hat.SetActive(false);
        Cage.SetActive(true);
    }
    void TurnWiz()
    {
        Horns.SetActive(false);
        Hat.SetActive(false);
        Santa.SetActive(false);
        Cage.SetActive(false);
        Wiz.SetActive(true);
        Wiz.GetComponent<MeshRenderer>().material = transform.FindChild("Cube").GetComponent<SkinnedMeshRenderer>().materials[1];
    }
    void TurnSanta()
    {
        Horns.SetActive(false);
        Wiz.SetActive(false);
        Hat.SetActive(false);
        Cage.SetActive(false);
        Santa.SetActive(true);
    }



    /// <summary>
    /// Sets the third body material to one of nine colors; for example S = 6 gives red, and any
    /// value outside 0 to 8 changes nothing.
    /// </summary>
    void cShirt(int S)
    {
        if (S == 0)
        {
            Body.materials[2].color = Color.blue;
        }
        if (S == 1)
        {
            Body.materials[2].color = Color.black;
        }
        if (S == 2)
        {
            Body.materials[2].color = Color.cyan;
        }
        if (S == 3)
        {
            Body.materials[2].color = Color.grey;
        }
        if (S == 4)
        {
            Body.materials[2].color = Color.green;
        }
        if (S == 5)
        {
            Body.materials[2].color = Color.magenta;
        }
        if (S == 6)
        {
            Body.materials[2].color = Color.red;
        }
        if (S == 7)
        {
            Body.materials[2].color = Color.white;
        }
        if (S == 8)
        {
            Body.materials[2].color = Color.yellow;
        }
    }
    /// <summary>
    /// Same color table as cShirt, applied to the second body material.
    /// </summary>
    void cPants(int P)
    {
        if (P == 0)
        {
            Body.materials[1].color = Color.blue;
        }
        if (P == 1)
        {
            Body.materials[1].color = Color.black;
        }
        if (P == 2)
        {
            Body.materials[1].color = Color.cyan;
        }
        if (P == 3)
        {
            Body.materials[1].color = Color.grey;
        }
        if (P == 4)
        {
            Body.materials[1].color = Color.green;
        }
        if (P == 5)
        {
            Body.materials[1].color = Color.magenta;
        }
        if (P == 6)
        {
            Body.materials[1].color = Color.red;
        }
        if (P == 7)
        {
            Body.materials[1].color = Color.white;
        }
        if (P == 8)
        {
            Body.materials[1].color = Color.yellow;
        }
        // Hat and Wiz get the recolored pants material even while hidden, so a later TurnHat or
        // TurnWiz shows the current color.
        Hat.GetComponent<MeshRenderer>().material = Body.materials[1];
        Wiz.GetComponent<MeshRenderer>().material = Body.materials[1];

    }

    /// <summary>
    /// Colors the saber's second material from the same nine-color table; values outside 0 to 8
    /// change nothing.
    /// </summary>
    void cSaber(int P)
    {
        if (P == 0)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.blue;
        }
        if (P == 1)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.black;
        }
        if (P == 2)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.cyan;
        }
        if (P == 3)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.grey;
        }
        if (P == 4)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.green;
        }
        if (P == 5)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.magenta;
        }
        if (P == 6)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.red;
        }
        if (P == 7)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.white;
        }
        if (P == 8)
        {
            Saber.GetComponent<MeshRenderer>().materials[1].color = Color.yellow;
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        // Any contact with a relative speed above 2 units per second ragdolls the character; a hit
        // at 3 does, one at 1.5 does not.
        if (collision.relativeVelocity.magnitude > 2)
        {
            Ragdoll();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only triggers tagged Nado count, and their position becomes the explosion center.
        if (other.tag == "Nado")
        {
            KillerSpot = other.transform.position;
            NRagdoll();
        }
    }

    /// <summary>
    /// Plays the clip, stops the Animator, turns off the root BoxCollider and makes the root
    /// Rigidbody kinematic so it stops simulating, then hands the body over to the limb physics.
    /// </summary>
    void NRagdoll()
    {
        AudioSource.PlayClipAtPoint(Rag, transform.position);
        dead = true;
        Anim.enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        RB.isKinematic = true;

        // Only B1 and B2 are pushed: force 10000 from KillerSpot, falling off with distance up to
        // radius 5, with upwards modifier 3 tilting the push up. A limb more than 5 units away
        // gets no push.
        B1.enabled = true;
        B1.GetComponent<Rigidbody>().useGravity = true;
        B1.GetComponent<Rigidbody>().AddExplosionForce(10000, KillerSpot, 5, 3);
        B2.enabled = true;
        B2.GetComponent<Rigidbody>().useGravity = true;
        B2.GetComponent<Rigidbody>().AddExplosionForce(10000, KillerSpot, 5, 3);
        S1.enabled = true;
        S1.GetComponent<Rigidbody>().useGravity = true;
        C1.enabled = true;
        C1.GetComponent<Rigidbody>().useGravity = true;
        C2.enabled = true;
        C2.GetComponent<Rigidbody>().useGravity = true;
        C3.enabled = true;
        C3.GetComponent<Rigidbody>().useGravity = true;
        C4.enabled = true;
        C4.GetComponent<Rigidbody>().useGravity = true;
        C5.enabled = true;
        C5.GetComponent<Rigidbody>().useGravity = true;
        C6.enabled = true;
        C6.GetComponent<Rigidbody>().useGravity = true;
        C7.enabled = true;
        C7.GetComponent<Rigidbody>().useGravity = true;
        C8.enabled = true;
        C8.GetComponent<Rigidbody>().useGravity = true;
    }

    /// <summary>
    /// Same steps as NRagdoll, but the explosion center is the player's current position, so the
    /// limbs fly away from the player.
    /// </summary>
    void Ragdoll()
    {
        AudioSource.PlayClipAtPoint(Rag, transform.position);
        KillerSpot = Player.transform.position;
        dead = true;
        Anim.enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        RB.isKinematic = true;

        B1.enabled = true;
        B1.GetComponent<Rigidbody>().useGravity = true;
        B1.GetComponent<Rigidbody>().AddExplosionForce(10000, KillerSpot, 5, 3);
        B2.enabled = true;
        B2.GetComponent<Rigidbody>().useGravity = true;
        B2.GetComponent<Rigidbody>().AddExplosionForce(10000, KillerSpot, 5, 3);
        S1.enabled = true;
        S1.GetComponent<Rigidbody>().useGravity = true;
        C1.enabled = true;
        C1.GetComponent<Rigidbody>().useGravity = true;
        C2.enabled = true;
        C2.GetComponent<Rigidbody>().useGravity = true;
        C3.enabled = true;
        C3.GetComponent<Rigidbody>().useGravity = true;
        C4.enabled = true;
        C4.GetComponent<Rigidbody>().useGravity = true;
        C5.enabled = true;
        C5.GetComponent<Rigidbody>().useGravity = true;
        C6.enabled = true;
        C6.GetComponent<Rigidbody>().useGravity = true;
        C7.enabled = true;
        C7.GetComponent<Rigidbody>().useGravity = true;
        C8.enabled = true;
        C8.GetComponent<Rigidbody>().useGravity = true;
    }

    /// <summary>
    /// Turns off all eleven limb colliders; only the ragdoll methods turn them back on.
    /// </summary>
    void DisableColls()
    {
        B1.enabled = false;
        B2.enabled = false;
        S1.enabled = false;
        C1.enabled = false;
        C2.enabled = false;
        C3.enabled = false;
        C4.enabled = false;
        C5.enabled = false;
        C6.enabled = false;
        C7.enabled = false;
        C8.enabled = false;
    }
}
