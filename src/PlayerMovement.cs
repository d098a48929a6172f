/*
 * Drives a Rigidbody player that walks on terrain under surface-relative gravity, floats using
 * jets when no ground is found, and digs terrain with the mouse. Update checks grounding, applies
 * input and handles mining. Only when the transform moved or turned since the last frame does it
 * call AdjustGravity, which tilts the player's up toward nearby ground and sets
 * gravitationalDirection. That field is the shared switch: a zero vector means zero gravity, which
 * changes the controls and triggers hand-offs of rotation between the body and camera transforms.
 * Mining clears corners behind a clicked triangle and refreshes the surrounding chunks, creating
 * any that are missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    /// <summary>
    /// Walking speed in units per second. It is added straight to the position, so it never builds
    /// up in the Rigidbody velocity.
    /// </summary>
    public float speed = 10.0f;

    public float gravitationalStrength = 9.81f;
    /// <summary>
    /// A zero vector selects the zero-gravity controls. AdjustGravity overwrites this field with
    /// the negated ground normal.
    /// </summary>
    public Vector3 gravitationalDirection = Vector3.down;
    [SerializeField] private float jetSpeed = 10f;
    [SerializeField] private float zeroGravJetVelocity = 10f;
    [SerializeField] private float jumpVelocity = 10f;
    /// <summary>
    /// Passed to Vector3.RotateTowards, so it is a rate in radians per second.
    /// </summary>
    [SerializeField] private float gravitationalAdjustmentSpeed = 10f;
    [SerializeField] private float landingCameraAdjustmentSpeed = 10f;

    [Header("Object References")]
    [SerializeField] private Transform bodyController;
    [SerializeField] private CameraMovement cameraController;

    /// <summary>
    /// Multiplies the velocity subtracted while space is held in zero gravity; larger values brake
    /// harder.
    /// </summary>
    [SerializeField] private float timeTakenForJetMatch;
    /// <summary>
    /// Drag factor applied to velocity in every zero-gravity frame, whether or not a key is held.
    /// </summary>
    [SerializeField] private float timeTakenForAirResistance;

    public Transform groundCheck;
    public float groundCheckRadius = 0.4f;
    public LayerMask groundMask;
    public bool isGrounded;

    /// <summary>
    /// Last frame's pose; AdjustGravity is skipped while the pose is unchanged.
    /// </summary>
    private Vector3 transformPosition_LastFrame = new Vector3();
    private Quaternion transformRotation_LastFrame = new Quaternion();

    [Header("Test")]
    [SerializeField] private float chunkFinderRadius;

    /// <summary>
    /// Saved by the debug toggle, so switching gravity back on restores the last direction that was
    /// switched off.
    /// </summary>
    public Vector3 storedGravity = Vector3.zero;
    public Quaternion manualBodyRotation = new Quaternion();

    [Header("Debug")]
    [SerializeField] bool DEBUG_playerDebugMode;
    [SerializeField] bool DEBUG_ShowGravitationalPull;

    void Update()
    {
        Debug.DrawLine(cameraController.transform.position, cameraController.transform.position + cameraController.transform.forward * 2, Color.red);
        Debug.DrawLine(bodyController.transform.position, bodyController.transform.position + bodyController.transform.forward * 2, Color.green);
        Debug.DrawLine(transform.position, transform.position + transform.forward * 2, Color.blue);


        // Used only to allow jumps.
        isGrounded = Physics.CheckSphere(groundCheck.position, groundCheckRadius, groundMask);

        TryControlCharacter();

        TryMining();

        // Movement applied by TryControlCharacter this frame already counts as a change here.
        if (transformPosition_LastFrame != transform.position || transformRotation_LastFrame != transform.rotation)
        {
            AdjustGravity();
        }

        transformPosition_LastFrame = transform.position;
        transformRotation_LastFrame = transform.rotation;

        // Gated by the world's debug flag, not by this component's DEBUG_playerDebugMode.
        if (WorldTerrainManager.worldInstance.DEBUG_terrainDebugMode)
        {
            DEBUG_TryFlipGravity();
        }
    }

    private void AdjustGravity()
    {
        bool foundMatchingGround = false;

        // This placeholder is read only after a vertex has been found, and by then it has been
        // replaced by a real collider.
        MeshCollider nearbyCollider = new MeshCollider();
        float nearestVertexDistance = Mathf.Infinity;

        int nearestVertexIndex = -1;

        // Every collider on groundMask must be a MeshCollider, or the cast below throws.
        foreach (Collider collider in Physics.OverlapSphere(transform.position, chunkFinderRadius, groundMask))
        {
            MeshCollider castCollider = (MeshCollider)collider;

            for (int i = 0; i < castCollider.sharedMesh.vertices.Length; i++)
            {
                // Vertices are placed by adding the collider's localPosition only; chunk rotation
                // and scale are not applied.
                float distToVertex = Vector3.Distance(transform.position, castCollider.sharedMesh.vertices[i] + castCollider.transform.localPosition);
                
                if (distToVertex < nearestVertexDistance)
                {
                    nearestVertexDistance = distToVertex;
                    nearestVertexIndex = i;
                    nearbyCollider = castCollider;
                }
            }
        }

        // If no overlapping collider had a vertex, the block is skipped and the player falls
        // through to zero gravity.
        if (nearestVertexDistance != Mathf.Infinity)
        {
            float trianglePointDistance = Mathf.Infinity;
            Vector3 trianglePoint = new Vector3();

            // Scans every triangle and keeps those that use the nearest vertex as candidates.
            for (int i = 0; i < nearbyCollider.sharedMesh.triangles.Length; i += 3)
            {
                if (nearbyCollider.sharedMesh.triangles[i] == nearestVertexIndex || nearbyCollider.sharedMesh.triangles[i + 1] == nearestVertexIndex || nearbyCollider.sharedMesh.triangles[i + 2] == nearestVertexIndex)
                {
                    Vector3 tri_1 = nearbyCollider.sharedMesh.vertices[nearbyCollider.sharedMesh.triangles[i]] + nearbyCollider.transform.localPosition;
                    Vector3 tri_2 = nearbyCollider.sharedMesh.vertices[nearbyCollider.sharedMesh.triangles[i + 1]] + nearbyCollider.transform.localPosition;
                    Vector3 tri_3 = nearbyCollider.sharedMesh.vertices[nearbyCollider.sharedMesh.triangles[i + 2]] + nearbyCollider.transform.localPosition;

                    // Half of tri_1 plus a quarter of each other vertex; (0,0,0), (4,0,0), (0,4,0)
                    // gives (1,1,0).
                    Vector3 checkTri = Vector3.Lerp(tri_1, Vector3.Lerp(tri_2, tri_3, 0.5f), 0.5f);
                    float distanceToChecked = Vector3.Distance(transform.position, checkTri);

                    if (distanceToChecked < trianglePointDistance)
                    {
                        trianglePointDistance = distanceToChecked;
                        trianglePoint = checkTri;

                        // Draws a cross each time a closer point is found, whatever the debug
                        // flags are set to.
                        DEBUG_CrossDrawer.implementer.DEBUG_DrawVariablePointCross(trianglePoint, DEBUG_CrossDrawer.implementer.timedRainbowColor);
                    }
                }
            }

            RaycastHit trianglePointHit;

            // A ray that misses the ground counts as no ground found.
            if (trianglePointDistance != Mathf.Infinity && Physics.Raycast(transform.position, trianglePoint - transform.position, out trianglePointHit, chunkFinderRadius, groundMask))
            {
                // The body's world forward and local angles are saved before the root tilts, so
                // facing survives the re-alignment.
                Vector3 preservedForward = bodyController.forward;

                Vector3 storedBodyRotation = bodyController.localEulerAngles;

                // Turns by at most gravitationalAdjustmentSpeed times deltaTime radians per frame,
                // so the tilt eases in.
                transform.up = Vector3.RotateTowards(transform.up, trianglePointHit.normal, gravitationalAdjustmentSpeed * Time.deltaTime, 0.0f);

                bodyController.forward = preservedForward;
                // Flattens the body to yaw only, leaving pitch to the camera.
                bodyController.localEulerAngles = new Vector3(0, bodyController.localEulerAngles.y, 0);

                // Still zero means the player is landing from zero gravity. The body angles lost
                // by flattening move onto the camera, and the coroutine then eases away its yaw
                // and roll.
                if (gravitationalDirection == Vector3.zero)
                {
                    cameraController.transform.localEulerAngles = storedBodyRotation - bodyController.localEulerAngles;
                    StartCoroutine(DrainCameraYZ());
                }

                // Points into the surface. TryControlCharacter uses it from the next frame on,
                // since it ran earlier this frame.
                gravitationalDirection = -trianglePointHit.normal;

                foundMatchingGround = true;

                if (DEBUG_ShowGravitationalPull)
                {
                    Debug.DrawRay(transform.position, trianglePoint - transform.position, Color.red);
                    Debug.DrawLine(trianglePointHit.point, trianglePointHit.point + trianglePointHit.normal, Color.blue);
                }
            }
        }

        if (!foundMatchingGround)
        {
            // Leaving gravity mode folds the camera's local angles into the body and resets the
            // camera, which reverses the landing hand-off above.
            if (gravitationalDirection != Vector3.zero)
            {
                bodyController.transform.localEulerAngles += cameraController.transform.localEulerAngles;
                cameraController.transform.localEulerAngles = Vector3.zero;
            }

            gravitationalDirection = Vector3.zero;
        }
    }

    private void TryControlCharacter()
    {
        Vector3 forces = Vector3.zero;
        Vector3 jetCommand = Vector3.zero;
        Vector3 zeroGJetCommand = Vector3.zero;

        // In zero gravity every input becomes acceleration through zeroGJetCommand, and nothing
        // moves the position directly.
        if (gravitationalDirection == Vector3.zero)
        {
            if (Input.GetKey("left shift"))
            {
                zeroGJetCommand += bodyController.up;
            }

            if (Input.GetKey("left ctrl"))
            {
                zeroGJetCommand -= bodyController.up;
            }

            if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
            {
                float sideways = Input.GetAxis("Horizontal"),
                      forward = Input.GetAxis("Vertical");

                zeroGJetCommand += bodyController.right * sideways + bodyController.forward * forward;
            }

            if (Input.GetKey("space"))
            {
                // Pulls velocity toward zero: with factor 0.5, velocity 4 and zeroGravJetVelocity
                // 10, this adds -20 units/s².
                zeroGJetCommand -= timeTakenForJetMatch * GetComponent<Rigidbody>().velocity;
            }

            zeroGJetCommand -= timeTakenForAirResistance * GetComponent<Rigidbody>().velocity;
        }
        else
        {
            if (Input.GetKey("left shift"))
            {
                jetCommand += bodyController.up;
            }

            if (Input.GetKey("left ctrl"))
            {
                jetCommand -= bodyController.up;
            }

            // GetKeyDown fires only on the press frame. A jump replaces the whole velocity,
            // sideways motion included.
            if (Input.GetKeyDown("space"))
            {
                if (isGrounded)
                {
                    GetComponent<Rigidbody>().velocity = jumpVelocity * bodyController.up;
                }
            }

            if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
            {
                float sideways = Input.GetAxis("Horizontal"),
                      forward = Input.GetAxis("Vertical");

                // Both axes at 1 give a vector of length about 1.41, so diagonal walking is
                // faster.
                forces += bodyController.right * sideways + bodyController.forward * forward;
            }
                
        }

        // The command for the inactive mode stays zero. Gravity 9.81 at deltaTime 0.02 adds about
        // 0.196 per frame.
        GetComponent<Rigidbody>().velocity += (gravitationalStrength * gravitationalDirection + jetCommand * jetSpeed + zeroGJetCommand * zeroGravJetVelocity) * Time.deltaTime;

        transform.localPosition += forces * speed * Time.deltaTime;
    }

    private void TryMining()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit mineRay_Hit;
            // The ray starts at the player, not the camera, but follows the camera's forward.
            Physics.Raycast(transform.position, cameraController.transform.forward, out mineRay_Hit, Mathf.Infinity, groundMask);

            if (mineRay_Hit.collider)
            {
                // The hit object must carry a Chunk. Unity reports triangleIndex -1 for hits that
                // are not on a MeshCollider.
                MineTerrain(mineRay_Hit.collider.GetComponent<Chunk>(), mineRay_Hit.triangleIndex);
            }
        }
    }

    private void MineTerrain(Chunk miningChunk, int terrainTriangle)
    {
        // Triangle 5 reads entries 15, 16 and 17, and each entry indexes
        // referentialMeshVertexHolders to give an Edge.
        List<Edge> checkingEdges = new List<Edge>()
        {
            miningChunk.referentialMeshVertexHolders[miningChunk.referentialMeshTriangles[3 * terrainTriangle + 0]],
            miningChunk.referentialMeshVertexHolders[miningChunk.referentialMeshTriangles[3 * terrainTriangle + 1]],
            miningChunk.referentialMeshVertexHolders[miningChunk.referentialMeshTriangles[3 * terrainTriangle + 2]]
        };

        if (DEBUG_playerDebugMode)
        {
            Debug.DrawLine(checkingEdges[0].midpointPositionRandom, checkingEdges[1].midpointPositionRandom, Color.yellow, 10);
            Debug.DrawLine(checkingEdges[1].midpointPositionRandom, checkingEdges[2].midpointPositionRandom, Color.yellow, 10);
            Debug.DrawLine(checkingEdges[2].midpointPositionRandom, checkingEdges[0].midpointPositionRandom, Color.yellow, 10);
        }

        foreach (Edge edgeToClear in checkingEdges)
        {
            if (DEBUG_playerDebugMode)
            {
                Debug.DrawLine(Vector3.Scale(edgeToClear.startCorner.positionInWorld, WorldTerrainManager.worldInstance.transform.localScale), Vector3.Scale(edgeToClear.endCorner.positionInWorld, WorldTerrainManager.worldInstance.transform.localScale), Color.white, 10);
            }

            // Up to six corners are cleared; clearing a corner shared by two edges a second time
            // has no further effect.
            edgeToClear.startCorner.inTerrain = false;
            edgeToClear.endCorner.inTerrain = false;
        }

        miningChunk.TerrainChanged();
        Debug.Log(" ");

        // Visits all 27 offsets from -1 to 1 on each axis. Offset zero never creates a chunk.
        for (int x = -1; x < 2; x++)
        {
            for (int y = -1; y < 2; y++)
            {
                for (int z = -1; z < 2; z++)
                {
                    Vector3Int chunkOffset = new Vector3Int(x, y, z);
                    Chunk chunkToChange = miningChunk.CheckForNearbyChunk(chunkOffset);

                    if (chunkToChange != null)
                    {
                        chunkToChange.TerrainChanged();
                    }
                    else
                    {
                        if (chunkOffset != Vector3Int.zero)
                        {
                            Debug.Log("no chunk found in " + chunkOffset);
                            

                            // The casts truncate the chunk's position toward zero.
                            Vector3Int cachedMinerChunkPos = new Vector3Int((int)miningChunk.transform.localPosition.x, (int)miningChunk.transform.localPosition.y, (int)miningChunk.transform.localPosition.z);
                            // With ChunkSize 16, a chunk at (32,0,-16) and offset (1,0,0), this
                            // gives position (48,0,-16) and grid coordinate (3,0,-1).
                            WorldTerrainManager.worldInstance.CreateChunk(chunkOffset * WorldTerrainManager.worldInstance.ChunkSize_InBlocks + cachedMinerChunkPos, cachedMinerChunkPos / WorldTerrainManager.worldInstance.ChunkSize_InBlocks + chunkOffset);
                        }
                    }
                }
            }
        }
    }

    private void DEBUG_TryFlipGravity()
    {
        // AdjustGravity may overwrite this toggle on the next frame the player moves or turns near
        // ground.
        if (Input.GetMouseButtonDown(2))
        {
            if (gravitationalDirection == Vector3.zero)
            {
                Vector3 cachedBodyLocalEulerAngle = bodyController.localEulerAngles;

                gravitationalDirection = storedGravity;
                // The body's up is pointed against the restored gravity, and the saved yaw and
                // pitch are then restored onto the body and camera.
                bodyController.transform.up = -gravitationalDirection;

                bodyController.localEulerAngles += new Vector3(0, cachedBodyLocalEulerAngle.y, 0);

                cameraController.transform.localEulerAngles += new Vector3(cachedBodyLocalEulerAngle.x, 0, 0);
            }
            else
            {
                storedGravity = gravitationalDirection;
                gravitationalDirection = Vector3.zero;

                // Same fold of camera angles into the body as when AdjustGravity finds no ground.
                bodyController.localEulerAngles += cameraController.transform.localEulerAngles;
                cameraController.transform.localEulerAngles = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Eases camera yaw and roll to zero, keeping pitch, at landingCameraAdjustmentSpeed degrees
    /// per second. It stops once the camera holds pitch only.
    /// </summary>
    private IEnumerator DrainCameraYZ()
    {
        while (Quaternion.Angle(cameraController.transform.localRotation, Quaternion.Euler(cameraController.transform.localEulerAngles.x, 0, 0)) > 0)
        {
            // The target pitch is re-read on every step, so only yaw and roll shrink.
            cameraController.transform.localRotation = Quaternion.RotateTowards(cameraController.transform.localRotation, Quaternion.Euler(cameraController.transform.localEulerAngles.x, 0, 0), landingCameraAdjustmentSpeed * Time.deltaTime);
            // Resumes once per frame, matching the deltaTime scaling of the step.
            yield return new WaitForEndOfFrame();
        }
    }
}
