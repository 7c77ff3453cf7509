/*
 * Moves the player forward at a constant speed and sideways from the horizontal axis or the
 * on-screen left and right buttons, within x from -2 to 2. RideSword switches to sword riding,
 * adding a sword and extra speed. While riding, TiltPlayer leans the mesh toward the steering
 * direction. Other scripts read the riding state through GetRidingSword.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float speed = 10;
    public float horizontalSpeed = 1;
    private int moveDir;
    private Animator animator;

    private bool isRidingSword = false;
    private Transform playerMesh;
    [SerializeField] private GameObject rideSword;

    private Quaternion targetRotation;
    public float rotationSpeed = 500f;

    private float _tiltAmount = 12f;
    private bool leftKeyPressed;
    private bool rightKeyPressed;
    public GameObject androidUI;
    
    void Awake()
    {
        animator = transform.GetChild(0).GetComponent<Animator>();
        playerMesh = transform.GetChild(0);
        // The on-screen controls start hidden.
        androidUI.SetActive(false);
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Movement();
        TiltPlayer();
    }
    private void Movement()
    {
        //constantly moving forwards;
        transform.Translate(transform.forward * Time.deltaTime * speed, Space.World);

        moveDir = (int)Input.GetAxisRaw("Horizontal");
        // The on-screen buttons steer as the axis does.
        if(leftKeyPressed) moveDir = -1;
        if(rightKeyPressed) moveDir = 1;

        // At the edge only the sideways step is skipped; forward motion has already been applied
        // this frame.
        if((transform.position.x <= -2 && moveDir == -1) || (transform.position.x >= 2 && moveDir == 1))
        {
            return;
        }    
        //input player side movement
        transform.Translate(transform.right * moveDir * Time.deltaTime * horizontalSpeed, Space.World);
        
        
    }
    public void PressLeftKey()
    {
        leftKeyPressed = true;
    }
    public void ReleaseLeftKey()
    {
        leftKeyPressed = false;
    }
    public void PressRightKey()
    {
        rightKeyPressed = true;
    }
    public void ReleaseRightKey()
    {
        rightKeyPressed = false;
    }
    public bool GetRidingSword()
    {
        return isRidingSword;
    }
    /// <summary>
    /// Each call generates one sword and stacks another +2 sideways speed and +1.5 forward speed.
    /// </summary>
    public void RideSword()
    {
        animator.Play("Standing Draw Arrow");
        FindObjectOfType<SwordsManager>().GenerateSword();
        AudioManager.Instance.rideSwordAudio.Play();
        horizontalSpeed += 2f;
        speed += 1.5f;
        rideSword.SetActive(true);
        isRidingSword = true;
    }
    public void TiltPlayer()
    {
        if(isRidingSword)
        {
            float _input = Input.GetAxisRaw("Horizontal");
            if(leftKeyPressed) _input = -1;
            if(rightKeyPressed) _input = 1;

            float rotationAmount;

            if(_input > 0)
            {
                rotationAmount = -_tiltAmount;
            }
            else if(_input < 0)
            {
                rotationAmount = _tiltAmount;
            }
            else
            {
                rotationAmount = 0f;
            }

            // Euler z is mapped from 0–360 to -180–180 before the lerp so that the mesh turns the
            // short way through 0. A factor of Time.deltaTime × 20 closes about a third of the
            // remaining gap per frame at 60 fps, easing toward ±12 degrees.
            float zRotation = Mathf.Lerp(playerMesh.rotation.eulerAngles.z > 180 ? playerMesh.rotation.eulerAngles.z - 360 : playerMesh.rotation.eulerAngles.z, rotationAmount, Time.deltaTime*20);
            // This sets the mesh's world rotation, with x and y held at 0.
            playerMesh.rotation = Quaternion.Euler(0,0, zRotation);

            if(playerMesh.rotation.eulerAngles.z > 180)
            {
                playerMesh.rotation = Quaternion.Euler(0,0, Mathf.Min(360, playerMesh.rotation.eulerAngles.z));
            }
            else
            {
                playerMesh.rotation = Quaternion.Euler(0,0, Mathf.Max(-180, playerMesh.rotation.eulerAngles.z));
            }
            
        }
    }
   

}
