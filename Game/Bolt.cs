/*
 * Draws a lightning bolt as a jagged LineRenderer path. InitBolt must run first, because it
 * creates the line and the two segment buffers. Strike stores the endpoints and sets STRIKE. The
 * next UpdateBolt then runs OnStrike, which builds the path by repeated midpoint displacement,
 * moves attached sub-bolts onto it and switches to FADE. In FADE the alpha packed into the
 * material's _Data vector falls over each loop, and SetLoopCount splits strikeTime into that many
 * re-strikes.
 */
using System;
using UnityEngine;

[Serializable]
public class Bolt : SwarmItem {
    // The bolt manager's prefabs: a main bolt and the sub-bolts attached to it (ExtraData.MultiStrike).
    public enum BoltMode {
        STANDARD_BOLT,
        SUB_BOLT,
    }
    [Serializable]
    public enum BoltState {
        IDLE,
        STRIKE,
        FADE,
    }

    [Serializable]
    public class Segment {
        public Vector3 startPoint;
        public Vector3 endPoint;

        public Segment(Vector3 _startPoint, Vector3 _endPoint) {
            startPoint = _startPoint;
            endPoint = _endPoint;
        }

        public Segment() {
        }
    }

    public Bolt.BoltState state = BoltState.IDLE;

    /// <summary>
    /// Number of subdivision passes; zero or less means no line is created and the bolt never
    /// draws.
    /// </summary>
    public int maxIterations = 6;
    /// <summary>
    /// First displacement as a fraction of the start-to-end distance; it is halved after every
    /// pass.
    /// </summary>
    public float maxOffset = 0.1f;
    public Material drawMaterial;
    public float drawMaterialAlpha;
    public Vector3 startPoint, endPoint;
    public Color drawStartColor = Color.white, drawEndColor = Color.white;
    public float lineStartWidth = 0.25f;
    public float lineEndWidth = 0.25f;
    public float drawPanSpeed = 1;
    public float drawTiling = 1;

    LineRenderer line;
    /// <summary>
    /// Two buffers are swapped each pass, so a pass reads one and writes the other without
    /// allocating.
    /// </summary>
    Segment[] segmentArray1, segmentArray2;

    /// <summary>
    /// After OnStrike this holds the final segments; subBoltLink values index into it.
    /// </summary>
    [HideInInspector]
    public Segment[] currentSegmentArray;
    [HideInInspector]
    public int currentSegmentCount;

    /// <summary>
    /// Both are -1 until SetLoopCount runs, and FADE only counts down a positive lineTimeLeft, so
    /// without that call the alpha never fades.
    /// </summary>
    float lineTimeLeft = -1, maxLineTimeLeft = -1;
    int loopCount = 1;
    public float strikeTime = 0.66f;

    float boltStartTime;

    public int maxSubBoltCount;
    public Bolt[] subBolt;
    public int[] subBoltLink;
    public int subBoltCount;

    public override void Clear() {
        base.Clear();
        BoltClear();
    }
    
    public virtual void BoltClear () {
        subBoltCount = 0;
        if (line != null) {
            line.enabled = false;
        }
    }

    public override void Start() {
        InitBolt();
        Strike(startPoint, endPoint);
    }

    public override void FrameUpdate() {
        base.FrameUpdate();
        UpdateBolt();
    }

    public virtual void InitBolt() {
        InitBolt(drawMaterial);
    }

    public virtual void AddSubBolt(Bolt bolt, int linkIndex) {
        // Once subBolt is full, further sub-bolts are dropped without notice.
        if (subBoltCount < subBolt.Length) {
            subBolt[subBoltCount] = bolt;
            subBoltLink[subBoltCount] = linkIndex;
            subBoltCount++;            
        }
    }

    public virtual void InitBolt(Material mat) {
        // The arrays are rebuilt only when their size differs from maxSubBoltCount, and rebuilding
        // forgets any registered sub-bolts.
        if (maxSubBoltCount != subBolt.Length) {
            subBolt = new Bolt[maxSubBoltCount];
            subBoltLink = new int[maxSubBoltCount];
            subBoltCount = 0;
        }
        
        if (line == null) {
            if (maxIterations > 0) {
                // With 6 iterations this gives 1 + 2^7 = 129 slots, more than the 2^6 = 64
                // segments the last pass produces.
                int maxSegments = (int)(1 + Mathf.Pow(2, maxIterations + 1));

                line = (LineRenderer)this.gameObject.AddComponent(typeof(LineRenderer));
                // Without a given material, an additive particle shader material is created.
                line.material = (!mat) ? new Material(Shader.Find("Particles/Additive")) : mat;
                line.SetColors(drawStartColor, drawEndColor);
                line.SetWidth(lineStartWidth, lineEndWidth);
                line.SetVertexCount(0);
                segmentArray1 = new Segment[maxSegments];
                segmentArray2 = new Segment[maxSegments];
                for (int s = 0; s < segmentArray1.Length; ++s) {
                    segmentArray1[s] = new Segment();
                    segmentArray2[s] = new Segment();
                }
            }
            state = BoltState.IDLE;
        }
        else {
            // When the line already exists it is only re-enabled, and state is left unchanged.
            line.enabled = true;
        }
    }

    public virtual void SetLoopCount(float _strikeTime, int _loopCount) {
        strikeTime = _strikeTime;
        loopCount = _loopCount;
        if (loopCount > 0) {
            // For example, strikeTime 0.66 with loopCount 3 gives each loop 0.22 s of fade.
            maxLineTimeLeft = strikeTime / loopCount;
            lineTimeLeft = maxLineTimeLeft;
        } else {
            // A loopCount of zero or less gives one fade over the whole strikeTime.
            maxLineTimeLeft = strikeTime;
            lineTimeLeft = strikeTime;
        }
    }

    public virtual void Strike(Vector3 _startPoint, Vector3 _endPoint) {
        gameObject.SetActive(true);
        startPoint = _startPoint;
        endPoint = _endPoint;
        state = BoltState.STRIKE;
        // The kill is requested after the full strikeTime, the total that SetLoopCount divides
        // among the loops.
        RequestKill(strikeTime);
    }

    public virtual void UpdateSubBoltsOnStrike() {
        for (int b = 0; b < subBoltCount; ++b) {
            if (subBolt[b] != null) {
                // Each sub-bolt keeps its own end point but starts where its linked segment of
                // this bolt begins, so it branches off the main path.
                subBolt[b].startPoint = currentSegmentArray[subBoltLink[b]].startPoint;
                // The sub-bolt is built in the same frame as this bolt, not on its own next
                // update.
                subBolt[b].OnStrike();
            }
        }
    }

    public virtual void OnStrike() {
        if (maxIterations <= 0) return;
        
        boltStartTime = Time.time;
        
        // Alpha is reset to full only if a fade lowered it, or on the first strike, when
        // drawMaterialAlpha starts at 0.
        if (line.material && drawMaterialAlpha < 1) {
            line.material.SetVector("_Data", new Vector4(1f, drawPanSpeed, drawTiling, boltStartTime));
            drawMaterialAlpha = 1f;
        }

        int i;
        int maxPoints = (int)Mathf.Pow(2, maxIterations + 1);

        line.SetColors(drawStartColor, drawEndColor);
        line.SetWidth(lineStartWidth, lineEndWidth);
        // The vertex count is 2^maxIterations + 1, for example 65 for 6 iterations: one start
        // point per segment plus the final end point.
        line.SetVertexCount(maxPoints / 2 + 1);
        
        currentSegmentArray = segmentArray1;
        currentSegmentCount = 0;
        Segment[] newSegmentArray = segmentArray2;
        int newSegmentCount = 0;

        currentSegmentArray[currentSegmentCount].startPoint = startPoint;
        currentSegmentArray[currentSegmentCount].endPoint = endPoint;
        currentSegmentCount++;

        float baseDist = (startPoint - endPoint).magnitude;
        float maxOffsetDist = maxOffset * baseDist;

        // Each pass splits every segment in two, so the count goes 1, 2, 4 and so on up to
        // 2^maxIterations.
        for (i = 0; i < maxIterations; ++i) {
            for (int s = 0; s < currentSegmentCount; ++s) {
                Segment seg = currentSegmentArray[s];

                Vector3 mid = (seg.startPoint + seg.endPoint) * 0.5f;
                Vector3 fwd = (seg.endPoint - seg.startPoint).normalized;
                // The offset is perpendicular to both the segment and the z axis, so the path
                // bends only in the XY plane; a segment along z or of zero length gets no offset.
                Vector3 toOffset = Vector3.Cross(fwd, Vector3.forward);
                mid += toOffset * UnityEngine.Random.Range(-maxOffsetDist, maxOffsetDist);

                newSegmentArray[newSegmentCount].startPoint = seg.startPoint;
                newSegmentArray[newSegmentCount].endPoint = mid;
                newSegmentCount++;

                newSegmentArray[newSegmentCount].startPoint = mid;
                newSegmentArray[newSegmentCount].endPoint = seg.endPoint;
                newSegmentCount++;
            }

            //Swap segment arrays
            Segment[] tmp = newSegmentArray;
            newSegmentArray = currentSegmentArray;
            currentSegmentArray = tmp;
            currentSegmentCount = newSegmentCount;
            newSegmentCount = 0;

            // Halving keeps the jaggedness in proportion to the segments, which halve in length
            // each pass.
            maxOffsetDist *= 0.5f;
        }

        if (currentSegmentCount > 0) {
            for (i = 0; i < currentSegmentCount; ++i) {
                line.SetPosition(i, currentSegmentArray[i].startPoint);
            }
            // After the loop, i equals currentSegmentCount, so this last vertex is the end of the
            // final segment.
            line.SetPosition(i, currentSegmentArray[i-1].endPoint);
        }

        UpdateSubBoltsOnStrike();
        
        // The path is built once per strike; in FADE only the alpha changes until Strike is called
        // again.
        state = BoltState.FADE;
    }

    public virtual void UpdateBolt() {
        if (maxIterations > 0) {
            switch (state) {
                case BoltState.IDLE:
                    break;

                case BoltState.STRIKE:
                    OnStrike();
                    break;

                case BoltState.FADE:
                    if (lineTimeLeft > 0) {
                        lineTimeLeft -= Time.deltaTime;
                        
                        // When the timer crosses zero, one loop is used up. If any remain, the
                        // timer is reset and Strike rebuilds a new shape on the next update; with
                        // 3 loops of 0.22 s, strikes happen at 0, 0.22 and 0.44 s.
                        if (lineTimeLeft < 0) {
                            loopCount--;
                            if (loopCount > 0) {
                                lineTimeLeft = maxLineTimeLeft;
                                Strike(startPoint, endPoint);
                            }
                        }
                        else {
                            // The alpha falls linearly from 1 to 0; for example, 0.11 s left of
                            // 0.22 s gives 0.5.
                            drawMaterialAlpha = lineTimeLeft/maxLineTimeLeft;
                            line.material.SetVector("_Data", new Vector4(drawMaterialAlpha, drawPanSpeed, drawTiling, boltStartTime));
                        }
                    }
                    break;
            }
        }
    }
}
