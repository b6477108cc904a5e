/*
 * Steers an AI vehicle each frame by turning navigation state and nearby trigger contacts into
 * steering, speed and brake requests for a car or bike controller. Update picks a target point
 * from the stored NavMesh path or the current waypoint, and advances the waypoint when the vehicle
 * comes close. It then lets ProcessTriggers classify the colliders that OnTriggerEnter and
 * OnTriggerExit keep in colls. Obstacle flags, a reverse countdown and the time since reversing
 * adjust the requests before UpdateCarController copies them out. RecoverVehicle restores the pose
 * captured in Start and forces a path refresh through updateReason.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIHandler : MonoBehaviour
{
  public int GroupID
  {
    get;
    set;
  }
  public int LastWaypointID
  {
    get;
    set;
  }

  public enum AITypes
  {
    ChasePlayer,
    FleePlayer,
    SequencePath,
    RandomPath,
    RaceMode}
  ;

  /// <summary>
  /// Turns on path-corner following, NavMesh sampling, a 40-unit waypoint radius and doubled
  /// avoidance angles in Update, zeroes the Wanted values each frame instead of halving them, and
  /// removes obstacle braking.
  /// </summary>
  public bool aggressiveDriving = false;
  public UnityEngine.NavMeshAgent NavAgent;
  /// <summary>
  /// Position of the current waypoint, refreshed whenever updateReason is non-empty; it is also the
  /// fallback steering target when the stored path has too few corners.
  /// </summary>
  public Vector3 StoredDestination = Vector3.zero;
  /// <summary>
  /// Point after StoredDestination, used as a fallback next target and to measure how sharply the
  /// route bends.
  /// </summary>
  public Vector3 AfterDestination = Vector3.zero;
  public AIGPSHandler NavGPS;
  public AITypes AIBehaviour = AITypes.SequencePath;
  public int AIID
  {
    get;
    set;
  }

  public bool IsVehicleDestroyed
  {
    get;
    set;
  }

  public CarControl CarControlScript;
  public CarDamage CarDamageScript;
  private float AccelerationMultiplier = 1.0f;
  public BikeControl bikeScript;
  public TextMesh PositionLabelMesh;
  [HideInInspector]
  public
  UnityEngine.NavMeshPath
    StoredPath;
  public int TotalPointsVisited = 0;
  private bool IsReversing = false;

  /// <summary>
  /// Reverse countdown in seconds, where -1 means idle; any larger value makes Update reverse with
  /// reverseAngle until it reaches -1, so setting it to 0.5 gives 1.5 seconds of reversing.
  /// </summary>
  public float _reverseTime = -1.0f;
  /// <summary>
  /// Counts up only while the countdown is idle and is held at -1 while reversing, so braking
  /// (allowed above 1) resumes about two seconds after a reverse ends.
  /// </summary>
  public float _timeSinceReverse = -1.0f;
  public float reverseAngle = 0.0f;

  private float TotalStuckTime;

  private bool FireActive;
  private bool SmokeActive;

  /// <summary>
  /// Spawn pose captured in Start and restored by RecoverVehicle.
  /// </summary>
  private Vector3 InitialPosition;
  private Quaternion InitialRotation;

  /// <summary>
  /// _transform must be cached here because Update reads it every frame; StoredPath is the buffer
  /// that CalculatePath fills.
  /// </summary>
  private void Start ()
  {
    _transform = transform;
    TotalPointsVisited = 0;
    IsReversing = false;
    StoredDestination = Vector3.zero;
    IsVehicleDestroyed = false;
    TotalStuckTime = 0.0f;

    rigidbody.velocity = Vector3.zero;
    rigidbody.angularVelocity = Vector3.zero;

    InitialPosition = transform.position;
    InitialRotation = transform.rotation;

    StoredPath = new UnityEngine.NavMeshPath();
  }

  private void OnDisable ()
  {
    if (CarDamageScript != null) {
      CarDamageScript.DoBounce();
    }
  }

  /// <summary>
  /// Restores the spawn rotation, and with ResetPosition also the spawn position and
  /// initialWaypoint, then sets updateReason so the next Update recomputes StoredDestination and
  /// the path.
  /// </summary>
  public void RecoverVehicle (bool ResetPosition = false)
  {
    if (ResetPosition) {
      transform.position = InitialPosition;
      currentWaypoint = initialWaypoint;
    }

    transform.rotation = InitialRotation;
    // A new empty list drops every contact, so all obstacle flags come out false on the next
    // ProcessTriggers.
    colls = new List<Collider>();
    updateReason = "RECOVER";
  }

  Vector3 _startPos;
  bool gotStartPos = false;
  Vector3 nextPlusOne;
  Transform _transform;
  public bool onMesh = false;
  public bool lastOnMehsh = false;
  public bool lastOnMesh = false;
  public bool gotValidCorners = false;
  bool lastPositionSet = false;
  bool lastAutoMove = false;
  public bool thinksHeadOn = false;
  /// <summary>
  /// Waypoint index a full RecoverVehicle returns to; currentGroup and currentWaypoint select the
  /// point from SimpleTrafficSpawner.posForWaypoint.
  /// </summary>
  public int initialWaypoint;
  public int currentWaypoint = 0;
  public int currentGroup = 0;
  private UnityEngine.NavMeshHit nullHit;
  /// <summary>
  /// Any non-empty value makes Update refresh StoredDestination and the path once and then clears
  /// it; the value "nearCorner" also advances currentWaypoint.
  /// </summary>
  public string updateReason = "INIT";
  bool freeEverything = false;
  bool doBeacon = false;
  bool debugMode = false;
  /// <summary>
  /// Requests rebuilt every Update and copied to the controller; WantedAngle starts as
  /// relativeAngleToPoint's signed fraction of a full turn.
  /// </summary>
  public float WantedAngle = 0f;
  public float WantedSpeed = 0f;
  public float WantedHandbrake = 0f;
  public float WantedBrake = 0f;
  public bool obstacleInFront = false;
  public bool obstacleLeft = false;
  public bool obstacleRight = false;
  public bool obstacleBehind = false;
  public bool obstacleBehindLeft = false;
  public bool obstacleBehindRight = false;

  public bool headOnAngle = false;
  /// <summary>
  /// Signed yaw difference in degrees to a contact picked by ProcessTriggers, 0 when there is none.
  /// </summary>
  public float headOnAngleSet = 0f;

  public float angleBetweenWaypoints = 0f;

  void Update ()
  {
    // No part of the AI runs until a player vehicle exists.
    if (Motorcycle_Controller.playerCar == null) {
      return;
    }

    // Rigidbody constraints are released once, on the first frame a player exists.
    if (!freeEverything) {
      freeEverything = true;
      rigidbody.constraints = RigidbodyConstraints.None;
    }

    if (!gotStartPos) {
      gotStartPos = true;
      _startPos = transform.position;
      NavAgent.autoRepath = true;
    }

    // Aggressive drivers start each frame from zero; others keep half of last frame's requests as
    // a starting point.
    if (aggressiveDriving) {
      WantedAngle = 0f;
      WantedSpeed = 0f;
      WantedHandbrake = 0f;
      WantedBrake = 0f;
    } else {
      WantedAngle = WantedAngle * 0.5f;
      WantedSpeed = WantedSpeed * 0.5f;
      WantedHandbrake = WantedHandbrake * 0.5f;
      WantedBrake = WantedBrake * 0.5f;
    }

    // While this timer runs, every request is zero and waypoint updates, trigger processing and
    // avoidance are all skipped.
    if (reverseOverrideTimer > 0.0f) {
      reverseOverrideTimer -= Time.deltaTime;
      WantedAngle = 0f;
      WantedBrake = 0f;
      WantedHandbrake = 0f;
      WantedSpeed = 0f;

      UpdateCarController();
      return;
    }

    var grounded = false;
    IsReversing = false;

    if (CarControlScript != null) {
      grounded = CarControlScript.isOnRoad();
    } else {
      grounded = bikeScript.isOnRoad();
    }

    Vector3 thisTarg = StoredDestination;
    Vector3 nextTarg = AfterDestination;

    bool gotA = false;
    bool gotB = false;

    // True when the agent has no path pending and its path is complete; it does not measure
    // distance to the target.
    bool onTarget = !NavAgent.pathPending && NavAgent.pathStatus == UnityEngine.NavMeshPathStatus.PathComplete;

    lastOnMesh = onMesh;
    onMesh = true;
    // Only aggressive drivers sample the NavMesh, within 1 unit of the vehicle; others count as
    // always on it.
    if (aggressiveDriving) {
      onMesh = UnityEngine.NavMesh.SamplePosition(_transform.position, out nullHit, 1.0f, UnityEngine.NavMesh.AllAreas);
    }

    // Corner 0 is the path start, so corners 1 and 2 become the targets; with only corner 1 the
    // next target is StoredDestination, and with fewer corners both fall back to the waypoints.
    if (aggressiveDriving && onTarget && StoredPath != null) {
      if (StoredPath.corners.Length > 0 && onMesh) {
        // The loop only records whether index 1 and index 2 exist, that is Length above 1 and
        // above 2.
        for (int i = 0; i < StoredPath.corners.Length; i++) {
          if (i == 1) {
            gotA = true;
            if (debugMode) {
              Debug.Log("StoredA " + StoredPath.corners[i]);
            }
          }
          if (i == 2) {
            gotB = true;
            if (debugMode) {
              Debug.Log("StoredB " + StoredPath.corners[i]);
            }
          }
        }

        if (gotA && gotB) {
          thisTarg = StoredPath.corners[1];
          nextTarg = StoredPath.corners[2];
        } else if (gotA && !gotB) {
          thisTarg = StoredPath.corners[1];
          nextTarg = StoredDestination;
        } else {
          thisTarg = StoredDestination;
          nextTarg = AfterDestination;
        }
      }
    }

    // Squared distance, so the thresholds are squares: 25 means 5 units, 40 * 40 means 40 units.
    float dist = (StoredDestination - _transform.position).sqrMagnitude;

    // aggressive drivers should go further ahead
    float distThreshold = 25f;
    if (aggressiveDriving) {
      distThreshold = 40f * 40f;
    }

    if (dist < distThreshold) {
      updateReason = "nearCorner";
    }

    if (updateReason != string.Empty) {
      var reasonMirror = updateReason;
      updateReason = string.Empty;
      bool nearCorner = reasonMirror == "nearCorner";

      // The lookup uses currentWaypoint before the increment below.
      StoredDestination = SimpleTrafficSpawner.posForWaypoint(currentGroup, currentWaypoint);

      NavAgent.CalculatePath(StoredDestination, StoredPath);
      if (NavGPS != null) {
        NavGPS.DrawLines = true;
      }

      if (NavGPS != null && debugMode) {
        NavGPS.SetDestination(StoredDestination);
      }

      if (nearCorner) {
        currentWaypoint++;
      }
    }

    // A finished path sets a new reason, so aggressive drivers recalculate their path every
    // following frame; a change in mesh contact warps the agent back onto the vehicle.
    if (onTarget) {
      if (aggressiveDriving) {
        updateReason = "COMPLETED";
        if (onMesh != lastOnMesh) {
          NavAgent.Warp(_transform.position);
          if (debugMode) {
            Debug.Log("SWITCH");
          }
        }
      }
    }

    WantedAngle = relativeAngleToPoint(thisTarg);

    if (aggressiveDriving) {
      Vector3 toDestination = (StoredDestination - _transform.position).normalized;
      Vector3 nextPath = (AfterDestination - StoredDestination).normalized;

      // 0 when the leg to StoredDestination and the next leg are parallel or opposite, 1 when they
      // are perpendicular.
      angleBetweenWaypoints = 1f - Mathf.Abs(Vector3.Dot(toDestination, nextPath));
    }

    // GameObject.Find returns null when a beacon object is absent, so these objects must exist
    // whenever doBeacon is on.
    if (doBeacon) {
      GameObject.Find("x_BEACON1").transform.position = StoredDestination;
      GameObject.Find("x_BEACON2").transform.position = NavAgent.destination;
      GameObject.Find("x_BEACON3").transform.position = AfterDestination;
      GameObject.Find("x_BEACON4").transform.position = thisTarg;
      GameObject.Find("x_BEACON5").transform.position = nextTarg;
      GameObject.Find("x_BEACON6").transform.position = NavAgent.steeringTarget;
    }

    // MANAGE REVERSE OVERRIDE COUNTDOWN
    if (_reverseTime > -1f) {
      // Clamped to exactly -1 so the equality test below can detect the idle state.
      _reverseTime -= Time.deltaTime;
      if (_reverseTime <= -1f) {
        _reverseTime = -1f;
      }
    }

    if (_reverseTime == -1f) {
      _timeSinceReverse += Time.deltaTime;
    } else {
      _timeSinceReverse = -1f;
    }

    bool doReverse = (_reverseTime > -1f);
    bool doBrake = (_timeSinceReverse > 1f);

    ProcessTriggers();

    // TRIGGER DATA IS LOCALIZED TO 2D LEFT/RIGHT
    float headOnAngleValue = 0.44f;
    float sideCollisionAngle = 0.08f;
    float noPushMax = 0.4f;

    // Squared distance moved since last frame divided by frame time, a rough speed measure; on the
    // first frame lastPosition is the origin.
    float movementMeasure = (lastPosition - _transform.position).sqrMagnitude / Time.deltaTime;

    // IS COLLISION ANGLE ENOUGH TO STOP THE AI FROM FRONT-TO-FRONT CRASH LOOP?
    bool headOnAngleGood = Mathf.Abs(headOnAngleSet) > 45f;
    // Only a contact turned more than 45 degrees from this vehicle makes avoidance steer as well
    // as brake.
    thinksHeadOn = headOnAngleGood;
    // The 0.4 default is replaced, so a normal driver's obstacle brake grows with its movement.
    noPushMax = movementMeasure;

    if (aggressiveDriving) {
      headOnAngleValue *= 2f;
      sideCollisionAngle *= 2f;
      noPushMax = 0f;
    }

    // ONLY DO IF NOT REVERSING
    if (!doReverse) {
      // A positive angle matches the sign relativeAngleToPoint gives for points on the right: left
      // contacts steer positive and right contacts negative, while contacts on both sides change
      // nothing here.
      if (obstacleInFront && !(obstacleLeft || obstacleRight)) {
        WantedBrake = noPushMax;
        if (headOnAngleGood) {
          WantedAngle = headOnAngleValue;
        }
      } else if (obstacleLeft || obstacleRight) {
        if (obstacleLeft && !obstacleRight) {
          if (headOnAngleGood) {
            WantedAngle = headOnAngleValue;
            WantedBrake = noPushMax;
          } else {
            WantedBrake = noPushMax;
          }
        } else if (obstacleRight && !obstacleLeft) {
          if (headOnAngleGood) {
            WantedAngle = -headOnAngleValue;
            WantedBrake = noPushMax;
          } else {
            WantedBrake = noPushMax;
          }
        }
      } else if (obstacleBehindLeft) {
        WantedAngle = WantedAngle + sideCollisionAngle;
      } else if (obstacleBehindRight) {
        WantedAngle = WantedAngle + -sideCollisionAngle;
      }
    } else {
      // Reversing ignores obstacles and steers by reverseAngle; the 0.84 speed only lasts if the
      // vehicle is destroyed.
      IsReversing = true;
      WantedBrake = 0f;
      WantedHandbrake = 0f;
      WantedSpeed = 0.84f;
      WantedAngle = reverseAngle;
    }

    // Steering beyond 0.2 of a turn (72 degrees) replaces any brake with a speed-scaled one capped
    // at 0.14.
    if (Mathf.Abs(WantedAngle) > 0.2f) {
      WantedBrake = Mathf.Clamp(Mathf.Abs(movementMeasure * 0.4f), 0f, 0.14f);
    }

    // No brake is sent until doBrake allows it, whatever set WantedBrake above.
    if (!doBrake && WantedBrake > 0f) {
      WantedBrake = 0f;
    }

    if (!IsVehicleDestroyed) {
      // Speed comes from the agent, negated while reversing.
      WantedSpeed = NavAgent.speed;

      if (IsReversing) {
        WantedSpeed = WantedSpeed * -1f;
      }
    }

    lastAutoMove = NavAgent.updatePosition;
    lastPosition = _transform.position;
    lastPositionSet = true;
    UpdateCarController();
  }

  /// <summary>
  /// Per-axis Euler difference wrapped once into -180..180; from 350 to 10 degrees gives -340 + 360
  /// = 20.
  /// </summary>
  Vector3 EulerAnglesBetween (Quaternion From, Quaternion To)
  {
    var u = To.eulerAngles - From.eulerAngles;
    u.x +=
      u.x > 180f ? -360f : u.x < -180f ? 360f : 0f;
    u.y +=
      u.y > 180f ? -360f : u.y < -180f ? 360f : 0f;
    u.z +=
      u.z > 180f ? -360f : u.z < -180f ? 360f : 0f;

    return u;
  }

  void UpdateCarController ()
  {
    // Prefers the car script and otherwise drives the bike through the CarControl type, since both
    // take the same Wanted fields.
    CarControl controller = CarControlScript != null ? CarControlScript : bikeScript;
    controller.WantedAngle = WantedAngle;
    controller.WantedSpeed = WantedSpeed;
    controller.WantedBrake = WantedBrake;
    controller.WantedHandbrake = WantedHandbrake;
  }

  /// <summary>
  /// Wraps degrees into (-180, 180]: 370 becomes 10, -90 goes to 270 and back to -90, 190 becomes
  /// -170.
  /// </summary>
  float fixAngle (float inAngle)
  {
    while (inAngle > 360f) {
      inAngle -= 360f;
    }

    while (inAngle < 0f) {
      inAngle += 360f;
    }

    if (inAngle > 180f) {
      inAngle -= 360f;
    }

    return inAngle;
  }

  /// <summary>
  /// Bearing from the vehicle's heading as a fraction of a full turn: a point 90 degrees to the
  /// right gives 0.25, one directly behind gives 0.5.
  /// </summary>
  float relativeAngleToPoint (Vector3 inPoint)
  {
    Vector3 target = inPoint - _transform.position;
    float angle = Mathf.Atan2(target.x, target.z) * Mathf.Rad2Deg;
    angle -= _transform.eulerAngles.y;
    angle = fixAngle(angle);
    return angle / 360.0f;
  }

  public void doDebug ()
  {
    debugMode = true;
    doBeacon = true;
  }

  Vector3 lastPosition = Vector3.zero;

  // look, just ignore the fact that this is all done with triggers mmmmmmkay?
  public List<Collider> colls = new List<Collider>();

  /// <summary>
  /// Rebuilds every obstacle flag from colls each frame. Contacts at local z above -0.2 count as
  /// front or side, side meaning beyond 0.64 left or right; farther back only CarTriggers-tagged
  /// ones count. Front is raised only while no side flag is set yet, so the result depends on list
  /// order.
  /// </summary>
  public void ProcessTriggers ()
  {
    obstacleInFront = false;
    obstacleLeft = false;
    obstacleRight = false;
    obstacleBehind = false;
    obstacleBehindLeft = false;
    obstacleBehindRight = false;
    headOnAngle = false;
    headOnAngleSet = 0f;
    foreach (Collider c in colls) {
      // Uses the other collider transform's position in this vehicle's local space.
      var othercar = transform.InverseTransformPoint(c.transform.position);

      if (othercar.z > -0.2f) {
        if (!obstacleLeft && !(obstacleRight)) {
          obstacleInFront = true;

          // Keeps the first nonzero angle; an exactly aligned contact leaves 0, so a later contact
          // can still set it.
          if (headOnAngleSet == 0f) {
            headOnAngleSet = roughAngleDelta(c);
          }
        }

        if (othercar.x < -0.64) {
          obstacleLeft = true;

          if (headOnAngleSet == 0f) {
            headOnAngleSet = roughAngleDelta(c);
          }
        }

        if (othercar.x > 0.64f) {
          obstacleRight = true;
          if (headOnAngleSet == 0f) {
            headOnAngleSet = roughAngleDelta(c);
          }
        }
      } else if (c.CompareTag("CarTriggers")) {

        if (othercar.x < -0.64) {
          obstacleBehindLeft = true;
        }
        if (othercar.x > 0.64f) {
          obstacleBehindRight = true;
        }

        // Plain behind is raised only when neither rear side flag has been set so far.
        if (!(obstacleBehindLeft || obstacleBehindRight)) {
          obstacleBehind = true;
        }
      }
    }
  }

  /// <summary>
  /// Other collider's yaw relative to this vehicle, in (-180, 180]; a car facing the opposite way
  /// gives 180.
  /// </summary>
  float roughAngleDelta (Collider inCollider)
  {
    return fixAngle(inCollider.transform.eulerAngles.y - _transform.eulerAngles.y);
  }

  public void OnTriggerEnter (Collider coll)
  {
    if (coll.CompareTag("AIVehicle") || coll.CompareTag("CarTriggers")) {
      // The Contains check keeps each collider once, so a single OnTriggerExit removes it.
      if (!colls.Contains(coll)) {
        colls.Add(coll);
      }
    }
  }

  public void OnTriggerExit (Collider coll)
  {
    if (coll.CompareTag("AIVehicle") || coll.CompareTag("CarTriggers")) {
      colls.Remove(coll);
    }
  }

  float reverseOverrideTimer = 0f;
}
