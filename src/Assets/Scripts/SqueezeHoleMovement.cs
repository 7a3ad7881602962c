/*
 * Moves the player through linked squeeze spaces laid out on compass directions. Loading a space,
 * either directly or through the static enteringSqueezeHole event, copies its links and turns the
 * player to face away from its exit. Update reads vertical input: forward moves to the space
 * linked in the facing direction, and backward either turns the player around toward the exit at
 * an entrance or backs into the space behind. Moves and turns run as coroutines that block input
 * through changingPosition. After each one, and after loading, exitInPosition or exitNotInPosition
 * is raised so listeners know whether the exit can be used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SqueezeHoleMovement : MonoBehaviour
{
  public delegate void ExitInPosition(MobilitySpot theSpot);
  public delegate void ExitNotInPosition();

  [SerializeField] private bool entrance;
  [SerializeField] private CompassDirections playerCompassDirection;
  [SerializeField] private CompassDirections exitCompassDirection;
  /// <summary>
  /// Parallel arrays: the direction at index a leads to the space at the same index of
  /// compassDirectionalObjects, so that array must be at least as long.
  /// </summary>
  [SerializeField] private CompassDirections[] compassDirectionsAvailable;
  [SerializeField] private SqueezeSpace[] compassDirectionalObjects;
  [SerializeField] private MobilitySpot exitSpot;

  /// <summary>
  /// True while a move or turn coroutine runs; Update starts nothing new until it clears.
  /// </summary>
  private bool changingPosition = false;

  /// <summary>
  /// Static events: every instance raises them, and listeners receive no sender.
  /// </summary>
  public static event ExitInPosition exitInPosition;
  public static event ExitNotInPosition exitNotInPosition;

  private void OnEnable()
  {
    MobilitySpot_SqueezeTunnelEntrance.enteringSqueezeHole += MobilitySpot_SqueezeTunnelEntrance_enteringSqueezeHole;
  }

  private void OnDisable()
  {
    MobilitySpot_SqueezeTunnelEntrance.enteringSqueezeHole -= MobilitySpot_SqueezeTunnelEntrance_enteringSqueezeHole;
  }

  void MobilitySpot_SqueezeTunnelEntrance_enteringSqueezeHole(SqueezeSpace theSqueezeSpace)
  {
    LoadSqueezeSpace(theSqueezeSpace);
  }

  public void LoadSqueezeSpace(SqueezeSpace startSpace)
  {
    Debug.Log("LoadSqueezSpace: ", startSpace.gameObject);

    entrance = startSpace.entrance;
    exitCompassDirection = startSpace.exitCompassDirection;
    compassDirectionsAvailable = startSpace.compassDirectionsAvailable;
    compassDirectionalObjects = startSpace.compassDirectionalObjects;
    // The player starts facing into the tunnel; for example, exit North gives facing South. For
    // any of the four directions the check below then fails, so loading raises exitNotInPosition.
    playerCompassDirection = ReverseDirection(exitCompassDirection);
    exitSpot = startSpace.myMS;

    if (entrance && (playerCompassDirection == exitCompassDirection) && exitSpot != null)
    {
      if (exitInPosition != null)
      {
        exitInPosition.Invoke(exitSpot);
      }
    }
    else
    {
      if(exitNotInPosition != null)
      {
        exitNotInPosition.Invoke();
      }
    }
  }

  private void Update()
  {
    if (!changingPosition)
    {
      if (Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical") != 0f)
      {
        Debug.Log("MV: " + Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical") + " PCD:" + playerCompassDirection + " PCRD: " + ReverseDirection(playerCompassDirection));
      }

      // At an entrance, pulling back while the exit is behind turns the player to face it instead
      // of moving. Because this branch is tested first, it beats backing into a space: facing
      // South with exit North and the stick pulled down rotates the player to North.
      if (entrance && (Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical") < 0f) && (ReverseDirection(playerCompassDirection) == exitCompassDirection))
      {
        StartCoroutine("RotatePlayer", ReverseDirection(playerCompassDirection));
      }
      else if (entrance && Singleton<KeybindsManager>.instance.GetButtonDown("MobilityAction") && (playerCompassDirection == exitCompassDirection))
      {
        if (exitSpot != null)
        {
          exitSpot.Activate();
        }
      }
      else if (Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical") > 0f && CompasDirectionAvailable(playerCompassDirection))
      {
        StartCoroutine("MovePlayer", playerCompassDirection);
      }
      else if (Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical") < 0f && CompasDirectionAvailable(ReverseDirection(playerCompassDirection)))
      {
        Debug.Log("Move Back");
        StartCoroutine("MovePlayer", ReverseDirection(playerCompassDirection));
      }
    }
  }

  IEnumerator MovePlayer(CompassDirections direction)
  {
    changingPosition = true;
    float currentAdd = 0f;
    float timeToAdd = 1f;
    SqueezeSpace moveTo = null;

    // The last match wins if a direction repeats; with no match moveTo stays null, and the
    // coroutine only waits one frame.
    for(int a = 0; a < compassDirectionsAvailable.Length; a++)
    {
      if (compassDirectionsAvailable[a] == direction)
      {
        moveTo = compassDirectionalObjects[a];
      }
    }

    Vector3 startPosition = transform.position;
    Vector3 endPosition = transform.position;

    if (moveTo != null)
    {
      endPosition = moveTo.transform.position;
      // t rises by 0.03 every 0.03 s, so the slide takes about 34 steps (roughly one second) and
      // then snaps to the end point.
      while (currentAdd < timeToAdd)
      {
        transform.position = Vector3.Lerp(startPosition, endPosition, currentAdd);
        currentAdd += 0.03f;
        yield return new WaitForSeconds(0.03f);
      }

      transform.position = endPosition;
      // The new space's links replace the current ones, but the facing is kept, so the exit check
      // compares the unchanged facing with the new space's exit.
      entrance = moveTo.entrance;
      exitCompassDirection = moveTo.exitCompassDirection;
      compassDirectionsAvailable = moveTo.compassDirectionsAvailable;
      compassDirectionalObjects = moveTo.compassDirectionalObjects;
      exitSpot = moveTo.myMS;
      if (entrance && (playerCompassDirection == exitCompassDirection) && exitSpot != null)
      {
        if(exitInPosition != null)
        {
          exitInPosition.Invoke(exitSpot);
        }
      }
      else
      {
        if (exitNotInPosition != null)
        {
          exitNotInPosition.Invoke();
        }
      }
    }

    yield return new WaitForEndOfFrame();
    changingPosition = false;
  }

  IEnumerator RotatePlayer(CompassDirections direction)
  {
    changingPosition = true;

    // angleDif is 0, ±90 or 180 degrees; a 180-degree turn gets 1 s and a 90-degree turn 0.5 s.
    float angleDif = GetAngleTo(direction);
    float currentAdd = 0f;
    float timeToAdd = 0.5f;

    if (angleDif > 90)
    {
      timeToAdd = 1f;
    }

    Vector3 startAngle = transform.localEulerAngles;
    Vector3 endAngle = startAngle;
    endAngle.y += angleDif;


    // Euler angles are lerped as raw numbers, so the sign of angleDif sets the turn direction: y 0
    // with -90 turns toward -90 rather than 270.
    while (currentAdd < timeToAdd)
    {
      transform.localEulerAngles = Vector3.Lerp(startAngle, endAngle, currentAdd);
      currentAdd += 0.03f;
      yield return new WaitForSeconds(0.03f);
    }

    transform.localEulerAngles = endAngle;
    // The facing changes only after the turn finishes, so the exit check below sees the new
    // direction.
    playerCompassDirection = direction;
    if (entrance && (playerCompassDirection == exitCompassDirection) && exitSpot != null)
    {
      if (exitInPosition != null)
      {
        exitInPosition.Invoke(exitSpot);
      }
    }
    else
    {
      if (exitNotInPosition != null)
      {
        exitNotInPosition.Invoke();
      }
    }

    yield return new WaitForEndOfFrame();
    changingPosition = false;
  }

  /// <summary>
  /// Signed yaw in degrees from the current facing to the given direction, positive clockwise:
  /// North to East is +90, East to North is -90, opposites give 180, and None on either side gives
  /// 0.
  /// </summary>
  float GetAngleTo(CompassDirections direction)
  {
    float rotationAngle = 0f;
    switch (playerCompassDirection)
    {
      case CompassDirections.North:
        switch (direction)
        {
          case CompassDirections.North:
            rotationAngle = 0;
            break;
          case CompassDirections.East:
            rotationAngle = 90f;
            break;
          case CompassDirections.South:
            rotationAngle = 180f;
            break;
          case CompassDirections.West:
            rotationAngle = -90f;
            break;
        }
        break;
      case CompassDirections.East:
        switch (direction)
        {
          case CompassDirections.North:
            rotationAngle = -90f;
            break;
          case CompassDirections.East:
            rotationAngle = 0;
            break;
          case CompassDirections.South:
            rotationAngle = 90f;
            break;
          case CompassDirections.West:
            rotationAngle = 180f;
            break;
        }
        break;
      case CompassDirections.South:
        switch (direction)
        {
          case CompassDirections.North:
            rotationAngle = 180f;
            break;
          case CompassDirections.East:
            rotationAngle = -90f;
            break;
          case CompassDirections.South:
            rotationAngle = 0;
            break;
          case CompassDirections.West:
            rotationAngle = 90f;
            break;
        }
        break;
      case CompassDirections.West:
        switch (direction)
        {
          case CompassDirections.North:
            rotationAngle = 90f;
            break;
          case CompassDirections.East:
            rotationAngle = 180f;
            break;
          case CompassDirections.South:
            rotationAngle = -90f;
            break;
          case CompassDirections.West:
            rotationAngle = 0;
            break;
        }
        break;
    }

    return rotationAngle;
  }

  /// <summary>
  /// Linear scan of the available directions; an empty array yields false.
  /// </summary>
  bool CompasDirectionAvailable(CompassDirections checkDirection)
  {
    bool directionAvailable = false;

    foreach (CompassDirections direction in compassDirectionsAvailable)
    {
      if(direction == checkDirection)
      {
        directionAvailable = true;
        break;
      }
    }
    return directionAvailable;
  }

  /// <summary>
  /// Returns the opposite direction; None maps to None.
  /// </summary>
  CompassDirections ReverseDirection(CompassDirections forwardDirection)
  {
    CompassDirections backwardsDirection = CompassDirections.None;

    if (forwardDirection == CompassDirections.North)
    {
      backwardsDirection = CompassDirections.South;
    }
    else if (forwardDirection == CompassDirections.South)
    {
      backwardsDirection = CompassDirections.North;
    }
    else if (forwardDirection == CompassDirections.East)
    {
      backwardsDirection = CompassDirections.West;
    }
    else if (forwardDirection == CompassDirections.West)
    {
      backwardsDirection = CompassDirections.East;
    }

    return backwardsDirection;
  }

  /// <summary>
  /// None is the default value (0).
  /// </summary>
  public enum CompassDirections { None, North, East, South, West }
}
