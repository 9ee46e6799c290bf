using UnityEngine;

public class Door : MonoBehaviour
{
    //开门关门状态
    public bool open ;
    private bool lastOpen;

    private Animator animator;
    public Collider doorCollider;


    public void ChangeDoorState()
    {
        open = !open;
    }
    public void OpenDoor()
    {
        open = true;
    }

    public void CloseDoor()
    {
        open = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        // The animator is frozen at start, and Update leaves playback and sets its speed when the
        // state changes.
        animator.speed = 0;
        animator.StartPlayback();
    }

    // Update is called once per frame
    void Update()
    {
        // Acts only on a change, so setting open every frame does not replay the clip.
        if (open != lastOpen)
        {
            lastOpen = open;
            animator.StopPlayback();
            if (open)
            {
                animator.speed = 1;
                animator.Play("Open", 0, 0f);
            }
            else
            {
                // Closing plays the Open clip backwards from its end.
                animator.speed = -1;
                animator.Play("Open", 0, 1f);
            }
        }
    }
    private void FixedUpdate()
    {
        if (open)
        {
            // The collider is off while open and on while closed, so bodies can only pass through
            // an open door.
            doorCollider.enabled = false;
        }

        else
        {
            doorCollider.enabled = true;
        }
    }

    private void OnTriggerStay(Collider collider)
    {
        if (collider.tag == "Human")
        {
            open = true;
        }
    }


    private void OnTriggerExit(Collider collider)
    {
        if (collider.tag == "Human")
        {
            // Closes on exit only once the clip has run past its end; otherwise the door stays
            // open.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
            {

                open = false;
            }
        }
    }
}
