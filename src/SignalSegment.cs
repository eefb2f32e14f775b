/*
 * Moves and draws one stretch of signal as a LineRenderer polyline. Index 0 is the head, and
 * directions holds one travel direction per point. Each frame the head moves forward unless it is
 * blocked. Once emission stops, the tail follows its own direction and points are dropped as it
 * reaches them, until the segment destroys itself. After moving, the whole path is linecast for
 * SignalBlocker colliders, and a crossing splits the path into a head part and a new tail segment,
 * handing emission over to the tail. Reflectors insert bend points with new directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;

public class SignalSegment : MonoBehaviour
{
    private static GameObject linePrototype;
    /// <summary>
    /// Loaded on first use and cached in a static field, so every split reuses one prefab
    /// reference.
    /// </summary>
    public static GameObject LinePrototype
    {
        get
        {
            if (linePrototype == null)
            {
                linePrototype = Resources.Load<GameObject>("Prefabs/SignalSegment");
            }

            return linePrototype;
        }
    }

    // used for trimming too close reflector points
    public const float DISTANCE_TO_TRIM = 0.05f;
    // signal layer, excluded from raycasting
    private const int SIGNAL_LAYER = 9;

    /// <summary>
    /// Kept the same length as segmentPath's points; index k is the direction in which point k
    /// moves.
    /// </summary>
    private List<Vector3> directions = new List<Vector3>();
    private LineRenderer segmentPath;

    private float emissionSpeed;

    [SerializeField]
    private GameObject startObj;
    [SerializeField]
    private GameObject endObj;

    public bool IsEmitting { get; private set; }
    public bool IsBlocked {
        get
        {
            // A blocker that has been destroyed but not removed no longer counts as blocking.
            return blockers.Count != 0 && blockers.Any(x => x != null);
        }
    }

    private List<SignalBlocker> blockers = new List<SignalBlocker>();
    public Vector3 HeadDirection { get { return directions[0]; } }
    public Vector3 HeadPosition { get { return segmentPath.GetPosition(0); } }
    public Transmitter Transmitter { get; private set; }
    internal float value = 1;
    /// <summary>
    /// A blocker on the transmitter's own object is not recorded, so the signal is never held by
    /// its source, but the block sound still plays.
    /// </summary>
    public void Block(SignalBlocker blocker)
    {
        if (blocker.gameObject != Transmitter.gameObject)
        {
            blockers.Add(blocker);
        }

        AudioPlayer.Instance.PlaySignalBlock();
    }

    public void Unblock(SignalBlocker blocker)
    {
        // Removes one recorded instance of the blocker; the head starts moving again only when no
        // live blockers are left.
        if (blockers.Contains(blocker))
        {
            blockers.Remove(blocker);
        }
    }

    /**
        * Simple calculation.
        * 
        * The point is inside the line if distances SP + PE equal SE.
        * 
        * */
    public static bool PointInsideLineSegment(Vector3 segStart, Vector3 segEnd, Vector3 point)
    {
        float px = point.x;
        float py = point.y;
        float pz = point.z;
        float sx = segStart.x;
        float sy = segStart.y;
        float sz = segStart.z;
        float ex = segEnd.x;
        float ey = segEnd.y;
        float ez = segEnd.z;
        float SE = Mathf.Sqrt((ex - sx) * (ex - sx) + (ey - sy) * (ey - sy) + (ez - sz) * (ez - sz));
        float SP = Mathf.Sqrt((px - sx) * (px - sx) + (py - sy) * (py - sy) + (pz - sz) * (pz - sz));
        float PE = Mathf.Sqrt((ex - px) * (ex - px) + (ey - py) * (ey - py) + (ez - pz) * (ez - pz));
        // Compared approximately, so a point on a slanted segment passes despite float rounding.
        // With S=(0,0,0), E=(2,0,0) and P=(1,0,0), SE is 2 and SP + PE is 1+1.
        return Mathf.Approximately(SE, SP + PE);
    }

    /// <summary>
    /// Inserts splitPoint into the first span that contains it and shifts later points up by one.
    /// The new point and the point before it both take splitDirection. For example, with points [h,
    /// t] and directions [d0, d1], a split at r between them gives points [h, r, t] and directions
    /// [s, s, d1].
    /// </summary>
    public void AddReflector(Vector3 splitPoint, Vector3 splitDirection)
    {
        var start = segmentPath.GetPosition(0);
        for (int i = 1; i < segmentPath.positionCount; i++)
        {
            var end = segmentPath.GetPosition(i);
            bool isMiddlePoint = PointInsideLineSegment(start, end, splitPoint);
            if (isMiddlePoint || splitPoint == start || splitPoint == end)
            {
                segmentPath.positionCount += 1;
                for (int c = segmentPath.positionCount - 1; c > i; c--)
                {
                    segmentPath.SetPosition(c, segmentPath.GetPosition(c-1));
                }
                segmentPath.SetPosition(i, splitPoint);
                directions.Insert(i, splitDirection);
                directions[i - 1] = splitDirection;
                break;
            }
        }
        
    }
    void Update()
    {
        if (!IsBlocked)
        {
            // The head moves speed × deltaTime along directions[0] each frame; a blocked head
            // stays where it is.
            var startPos = segmentPath.GetPosition(0) + HeadDirection * Time.deltaTime * emissionSpeed;
            segmentPath.SetPosition(0, startPos);
            startObj.transform.position = startPos;
        }

        // While emitting, the tail point stays where it is, so the line grows from the
        // transmitter; after that, the tail moves along its own direction.
        if(!IsEmitting)
        {
            var endPosIndex = segmentPath.positionCount - 1;
            var endPos = segmentPath.GetPosition(endPosIndex);
            var deltaEndPos = (directions[endPosIndex] * Time.deltaTime * emissionSpeed);
            var newEndPos = endPos + deltaEndPos;
            segmentPath.SetPosition(endPosIndex, newEndPos);
            endObj.transform.position = newEndPos;
            // toCompare is the next point toward the head. If this frame's step went past it, or
            // ends within DISTANCE_TO_TRIM of it, the tail point is dropped, and that neighbour
            // becomes the new tail.
            var toCompare = segmentPath.GetPosition(segmentPath.positionCount - 2);
            bool isTooClose =PointInsideLineSegment(endPos, newEndPos, toCompare);
            if (isTooClose || (newEndPos - toCompare).magnitude < DISTANCE_TO_TRIM)
            {
                directions.RemoveAt(endPosIndex);
                segmentPath.positionCount -= 1;
                // A single point is left only after the tail has met the head, so the segment
                // removes itself and leaves the transmitter's list.
                if (segmentPath.positionCount == 1)
                {
                    Destroy(gameObject);
                    Transmitter.signals.Remove(this);
                    Debug.Log("Signal head has reached the end, destroying it");
                }
            }
        }

        LinecastTailToHead();
    }

    public void LinecastTailToHead()
    {
        // Spans are checked from tail to head. Casting both ways with the signal layer masked out
        // gives the blocker's two faces: hitA is the face toward the tail and hitB is the face
        // toward the head. The collider must be a SignalBlocker and must not be a Goal.
        for (int i = segmentPath.positionCount - 1; i > 0; i--)
        {
            var pointA = segmentPath.GetPosition(i);
            var pointB = segmentPath.GetPosition(i-1);
            RaycastHit hitA;
            RaycastHit hitB;
            if (
                Physics.Linecast(pointA, pointB, out hitA, ~(1 << SIGNAL_LAYER))
                && Physics.Linecast(pointB, pointA, out hitB, ~(1 << SIGNAL_LAYER))
                && hitA.collider == hitB.collider
                && hitA.collider.GetComponent<SignalBlocker>()
                && !hitA.collider.GetComponent<Goal>())
            {
                var allPoints = new Vector3[segmentPath.positionCount];
                var allDirections = directions.ToArray();
                segmentPath.GetPositions(allPoints);
                
                // Cuts out the stretch inside the blocker. For example, with 4 points and i = 2,
                // this keeps [p0, p1, hitB] with directions [d0, d1, d1], and the new segment gets
                // [hitA, p2, p3] with directions [d2, d2, d3]. Each cut end copies its neighbour's
                // direction.
                var firstPoints = new Vector3[i+1];
                var firstDirections = new Vector3[i + 1];
                var secondPoints = new Vector3[allPoints.Length - i + 1];
                var secondDirections = new Vector3[allPoints.Length - i + 1];
                Array.Copy(allPoints, 0, firstPoints, 0, firstPoints.Length-1);
                Array.Copy(allPoints, i, secondPoints, 1, secondPoints.Length-1);
                Array.Copy(allDirections, 0, firstDirections, 0, firstDirections.Length-1);
                Array.Copy(allDirections, i, secondDirections, 1, secondDirections.Length-1);
                firstPoints[firstPoints.Length - 1] = hitB.point;
                secondPoints[0] = hitA.point;
                firstDirections[firstDirections.Length - 1] = firstDirections[firstDirections.Length - 2];
                secondDirections[0] = secondDirections[1];
                directions.Clear();
                directions.AddRange(firstDirections);

                segmentPath.positionCount = firstPoints.Length;
                segmentPath.SetPositions(firstPoints);
                Debug.Log("Splitting " + hitA.collider);
                // The new tail segment is created without setting IsEmitting. While this one is
                // emitting, the tail part is the one still at the transmitter, so it takes over
                // emitting and follows this one in the transmitter's list, and this head part starts
                // trimming its tail.
                var newSegment = Instantiate(LinePrototype, transform.parent).GetComponent<SignalSegment>();
                newSegment.Initialize(Transmitter, secondPoints, secondDirections, emissionSpeed);
                if (IsEmitting)
                {
                    Transmitter.signals.Insert(Transmitter.signals.IndexOf(this) + 1, newSegment);
                    newSegment.IsEmitting = true;
                    IsEmitting = false;
                }
            }
        }
    }

    /// <summary>
    /// Used for split-off segments: the given points and directions are taken as they are, and
    /// IsEmitting stays false unless the caller sets it.
    /// </summary>
    public void Initialize(Transmitter transmitter, Vector3[] points, Vector3[] pointDirections, float speed)
    {
        emissionSpeed = speed;
        Transmitter = transmitter;
        segmentPath = GetComponent<LineRenderer>();

        if (segmentPath != null)
        {
            directions.AddRange(pointDirections);
            segmentPath.positionCount = points.Length;
            segmentPath.SetPositions(points);
        }
    }

    /// <summary>
    /// Starts a new emitting segment with both head and tail at the transmitter and both moving in
    /// transmitterDir, so the line stretches out from there as the head moves forward.
    /// </summary>
    public void Initialize(Transmitter transmitter, Vector3 transmitterPos, Vector3 transmitterDir, float speed)
    {
        emissionSpeed = speed;
        Transmitter = transmitter;
        segmentPath = GetComponent<LineRenderer>();

        if (segmentPath != null)
        {
            segmentPath.SetPosition(0, Transmitter.transform.position);
            segmentPath.SetPosition(1, Transmitter.transform.position);
            directions.Add(transmitterDir);
            directions.Add(transmitterDir);

            startObj.transform.position = Transmitter.transform.position;
            endObj.transform.position = Transmitter.transform.position;
        }

        IsEmitting = true;

    }

    public void Initialize(Transmitter transmitter, Vector3 forward, float speed)
    {
        Initialize(transmitter, transmitter.transform.position, forward, speed);
    }

    /// <summary>
    /// From the next Update on, the tail moves and trims, and the segment runs down to nothing
    /// unless a split hands emission back to it.
    /// </summary>
    public void StopEmitting()
    {
        IsEmitting = false;
        
    }

    void OnDrawGizmos()
    {
    }
}
