/*
 * Drives a sequencer that plays light effects on table lamps by projecting each lamp onto a
 * virtual 2D grid of 15-unit cells laid over the playfield or the translite. The two grids are
 * static and built once, by the first Awake; each sequencer then records the cell under its own
 * transform and, from its FP import, the list of lamps it may control. Play queues Effect objects,
 * and ProcessFrame reschedules itself with Invoke, so each queued effect runs frame by frame and
 * each frame switches grid cells on or off. Changing a cell overrides the state of only those
 * lamps in that cell that are also in this sequencer's list. When the queue runs out the empty
 * callback fires, and the lamps' own states are restored when the last effect ends or StopPlay is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;
using SparseCollections;

// CAUTION: Image processing and curves effects are not done optimally, many things are computed un-necessarily many times

// a virtual grid drives the light effect
// the grid is located in the center of the playfield or translite
public class BxLightSequencer : BxBehaviour
{

    // TEMP: just for backwards compatibility with old tables
    public AudioClip m_clip = null;

    // handle to the corresponding FP import script, its data is copied into this script
    public FP_LightSequencer fpImport = null;

    // rough grid to "project" lights onto
    protected class GridCell
    {
        /// <summary>
        /// Written only through SetCell, which pushes it straight to the lamps through UpdateCell.
        /// The grid is static, so sequencers on the same table share this value.
        /// </summary>
        public bool state = false;                      // requested state for cell during frame play
        public GameObject debug = null;                 // debug stuff if enabled
        /// <summary>
        /// Filled once in InitGrid with every lamp under TABLE whose position falls in this cell;
        /// the list is never changed afterwards.
        /// </summary>
        public List<BxActivable> list = new List<BxActivable>();    // list of lights that are projected onto the cell
    }

    // a grids (actually a plane) in WS, it defines a 2D virtual image on the table, where an 'effect' is played
    // the grid size and origin are defined in WS (from a BoxCollider)
    protected class Grid
    {
        /// <summary>
        /// Only cells that received at least one lamp are created. The code treats a null lookup as
        /// a cell with no lamps, so effects may address any index.
        /// </summary>
        public Sparse2DMatrix<int, int, GridCell> cells = null;
        /// <summary>
        /// Found in InitGrid by moving back half the size along dx and dy from the collider center.
        /// All ProjectOnGrid coordinates are measured from this point.
        /// </summary>
        public Vector3 bl;          // bottom left corner (WS)
        public Vector3 norm;        // normal of the grid (WS)
        public Vector2 size;        // grid size WS
        /// <summary>
        /// Equals norm × dy, so (dx, dy, norm) form a right-handed basis for projecting positions.
        /// </summary>
        public Vector3 dx;          // normalized direction of increase of indices (i,j)
        public Vector3 dy;          // normalized direction of increase of j
        /// <summary>
        /// Always set to 15 in InitGrid; ProjectOnGrid divides by these values.
        /// </summary>
        public float cellW = 0; // size of a cell
        public float cellH = 0; //  "
        /// <summary>
        /// Cell counts, truncated from size / 15. For example, a width of 500 gives 33 cells that
        /// cover 495 units, and lamps in the leftover strip fall outside the grid.
        /// </summary>
        public int NX = 0;
        public int NY = 0;

        public GameObject gd = null;    // debug stuff if enabled
    }

    // one for each table (TR + PF)
    protected static Grid m_PFgrid = null;
    protected static Grid m_TRgrid;
    /// <summary>
    /// Makes the first Awake of any sequencer build both grids; later instances reuse them.
    /// </summary>
    private static bool m_areGridsInitialized = false;
    /// <summary>
    /// Per-instance reference to one of the two static grids, picked in Awake from the object's
    /// hierarchy path. Effect's constructor and SetCell both read it.
    /// </summary>
    protected Grid m_g = null;



    /// <summary>
    /// Lamps this sequencer may override, filled by FillList. UpdateCell ignores lamps in a cell
    /// that are not in this list, and Randomize and Ordered index this list directly.
    /// </summary>
    public List<BxActivable> m_list = new List<BxActivable>();

    // grid clock (in ms)
    protected int m_updateInterval = 10;
    /// <summary>
    /// Each Effect copies this value when Play queues it, so a change here affects only effects
    /// queued afterwards.
    /// </summary>
    public int UpdateInterval
    {
        get { return m_updateInterval; }
        set { m_updateInterval = value; }
    }

    // should the 'flasherBlink' be played ?
    public bool m_flasherBlink = true;
    /// <summary>
    /// Loaded from the FP import in Awake.
    /// </summary>
    public int m_flasherBlinkInterval = 60; // in ms

    // overlay all playfield lightsequencesr onto the translite too ?
    public bool m_includeTransliteLights = true;

    // center of the grid point in grid indexes
    protected int pi;
    /// <summary>
    /// Grid cell under this sequencer's own transform, computed once in Awake. The in-grid result
    /// of ProjectOnGrid is not checked, so these can lie outside 0..NX-1 / 0..NY-1.
    /// </summary>
    protected int pj;

    // we handle a queue of effects, counter value, etc
    protected class Effect
    {
        /// <summary>
        /// The effect kind that ProcessFrame dispatches on. Each queued Effect keeps its own frame
        /// counter, which starts at 0, so repeats of the same effect each replay from the
        /// beginning.
        /// </summary>
        public BxLightSequencerEffect e;

        /// <summary>
        /// For sweep effects this is the number of frames the trailing "undo" edge runs behind the
        /// leading edge; 0 leaves the cells in their new state. AngleOnOff reads it as degrees, and
        /// Randomize reads it as the number of toggles per frame.
        /// </summary>
        public int tail = 0;        // legth (in frames) of off tail following an ON
        /// <summary>
        /// Added to the delay after the final frame for most effects; for SeqRandom and
        /// SeqDoNothing it is instead the total running time in ms.
        /// </summary>
        public int pause = 0;       // pause after effect is complete (ms)
        public AudioClip sound = null;

        /// <summary>
        /// Distance from the sequencer cell (pi, pj) to the farthest grid corner. CircleInOutOnOff
        /// uses it as its largest radius, so a circle always sweeps the whole grid.
        /// </summary>
        public float maxRadius = 0;

        private BxLightSequencer s;
        /// <summary>
        /// Advanced once per ProcessFrame call, after the effect has drawn; every helper derives
        /// its edge position from it.
        /// </summary>
        private int frame;
        public int interval = 10;   // milliseconds between the frame update of the effect

        private int NX;
        private int NY;

        /// <summary>
        /// Reads s.m_g and s.pi/s.pj, so it needs the owner's Awake to have run. It measures the
        /// distance to each of the four corners and keeps the largest. Example: NX=40, NY=60,
        /// pi=20, pj=10 gives 22.36, 22.36, 53.85 and 53.85, so maxRadius = 53.85.
        /// </summary>
        public Effect(BxLightSequencer sequencer)
        {
            s = sequencer;
            NX = s.m_g.NX;
            NY = s.m_g.NY;
            maxRadius  = new Vector2(0 - s.pi, 0 - s.pj).magnitude;
            float d = new Vector2(NX - s.pi, 0 - s.pj).magnitude;
            if (d > maxRadius) maxRadius = d;
            d = new Vector2(NX - s.pi, NY - s.pj).magnitude;
            if (d > maxRadius) maxRadius = d;
            d = new Vector2(0 - s.pi, NY - s.pj).magnitude;
            if (d > maxRadius) maxRadius = d;
        }

        /// <summary>
        /// Sets the whole grid in one frame and reports finished at once, so SeqAllOn and SeqAllOff
        /// each last a single frame plus their pause.
        /// </summary>
        private bool AllOnOff(bool on)
        {
            for (int j = 0; j < NY; ++j)
                for (int i = 0; i < NX; ++i)
                    s.SetCell(i, j, on);
            return true;
        }

        /// <summary>
        /// Sweeps one row per frame through rows min..max, covering columns min2..max2; -1 selects
        /// the full range. Row j takes `on`, and when tail &gt; 0 row tj, tail rows behind it,
        /// takes `!on`.
        /// </summary>
        private bool UpDownOnOff(bool up, bool on, int min=-1, int max=-1, int min2=-1, int max2=-1)
        {
            if (min < 0) min = 0;
            if (max < 0) max = NY-1;
            if (min2 < 0) min2 = 0;
            if (max2 < 0) max2 = NX-1;
            // Going up, the leading row is min+frame. Going down it is max-frame+1, which is out
            // of range at frame 0, so the first row lights at frame 1. Example: up, 0..9, tail 3:
            // frame 5 lights row 5 and clears row 2.
            int j = up ? min+frame : max-frame+1;
            int tj = up ? j-tail : j+tail;
            for (int i = min2; i <= max2; ++i)
            {
                if (j >= min && j <= max) s.SetCell(i, j, on);
                // Rows outside min..max are skipped, which lets the leading edge run past the end
                // while the tail catches up.
                if (tail > 0 && tj >= min && tj <= max) s.SetCell(i, tj, !on);
            }
            // Done once the trailing row reaches the far end. For 0..9 going up this happens at
            // frame 9 with tail 0 (10 frames) and at frame 12 with tail 3, when row 9 is cleared.
            return up ? tj >= max : tj <= min;
        }

        /// <summary>
        /// Same scheme as UpDownOnOff with the axes swapped: sweeps columns min..max, one per
        /// frame, over rows min2..max2.
        /// </summary>
        private bool LeftRightOnOff(bool right, bool on, int min=-1, int max=-1, int min2=-1, int max2=-1)
        {
            if (min < 0) min = 0;
            if (max < 0) max = NX-1;
            if (min2 < 0) min2 = 0;
            if (max2 < 0) max2 = NY-1;
            int i = right ? min+frame : max-frame+1;
            int ti = right ? i-tail : i+tail;
            for (int j = min2; j <= max2; ++j)
            {
                if (i >= min && i <= max) s.SetCell(i, j, on);
                if (tail > 0 && ti >= min && ti <= max) s.SetCell(ti, j, !on);
            }
            return right ? ti >= max : ti <= min;
        }
        
        /// <summary>
        /// Like UpDownOnOff, but odd columns use max-j, so neighbouring columns sweep in opposite
        /// directions. Example: max 9 and j 2 light row 2 in even columns and row 7 in odd columns.
        /// </summary>
        private bool HatchedUpDownOnOff(bool up, bool on, int min=-1, int max=-1, int min2=-1, int max2=-1)
        {
            if (min < 0) min = 0;
            if (max < 0) max = NY-1;
            if (min2 < 0) min2 = 0;
            if (max2 < 0) max2 = NX-1;
            int j = up ? min+frame : max-frame+1;
            int tj = up ? j-tail : j+tail;
            for (int i = min2; i <= max2; ++i)
            {
                int _j = (i%2>0) ? max-j : j;
                int _tj = (i%2>0) ? max-tj : tj;
                if (_j >= min && _j <= max) s.SetCell(i, _j, on);
                if (tail > 0 && _tj >= min && _tj <= max) s.SetCell(i, _tj, !on);
            }
            return up ? tj >= max : tj <= min;
        }

        /// <summary>
        /// Column version of the hatched sweep: odd rows mirror the column index as max-i, so
        /// alternate rows run left and right.
        /// </summary>
        private bool HatchedLeftRightOnOff(bool right, bool on, int min=-1, int max=-1, int min2=-1, int max2=-1)
        {
            if (min < 0) min = 0;
            if (max < 0) max = NX-1;
            if (min2 < 0) min2 = 0;
            if (max2 < 0) max2 = NY-1;
            int i = right ? min+frame : max-frame+1;
            int ti = right ? i-tail : i+tail;
            for (int j = min2; j <= max2; ++j)
            {
                int _i = (j%2>0) ? max-i : i;
                int _ti = (j%2>0) ? max-ti : ti;
                if (_i >= min && _i <= max) s.SetCell(_i, j, on);
                if (tail > 0 && _ti >= min && _ti <= max) s.SetCell(_ti, j, !on);
            }
            return right ? ti >= max : ti <= min;
        }

        /// <summary>
        /// A ring grows from the center (outward) or shrinks from ceil(maxRadius) (inward) by one
        /// cell per frame. A negative cx or cy falls back to the grid middle, NX/2 or NY/2.
        /// </summary>
        private bool CircleInOutOnOff(bool outward, bool on, int cx=-1, int cy=-1)
        {
            if (cx < 0) cx = NX/2;
            if (cy < 0) cy = NY/2;
            int maxr = Mathf.CeilToInt(maxRadius);
            int r = outward ? frame : maxr-frame;
            int tr = outward ? r-tail : r+tail;
            // Visits only stored cells, meaning those that hold lamps, rather than every index.
            foreach (KeyValuePair<ComparableTuple2<int, int>,BxLightSequencer.GridCell> entry in s.m_g.cells)
            {
                int i = entry.Key.Item0;
                int j = entry.Key.Item1;
                float _r = new Vector2(i-cx, j-cy).magnitude;
                if (outward)
                {
                    // Outward, cells inside the trailing radius tr take `!on` and the rest inside
                    // r take `on`, so with a tail a lit ring travels outward. The inward branch
                    // mirrors this with >= and >.
                    if (tail > 0 && _r < tr) s.SetCell(i, j, !on);
                    else if (_r < r) s.SetCell(i, j, on);
                }
                else
                {
                    if (tail > 0 && _r >= tr) s.SetCell(i, j, !on);
                    else if (_r > r) s.SetCell(i, j, on);
                }
            }
            // Example: maxRadius 53.85 gives maxr 54. Outward with tail 5 finishes at frame 59;
            // with tail 0 it finishes at frame 54.
            return outward ? tr >= maxr : tr <= 0;
        }

        /// <summary>
        /// A straight front moves from corner (sx, sy) toward corner (dx, dy), one cell per frame
        /// along unit vector vv. _r is a cell's signed distance along vv from the end corner, and
        /// maxr = frame - |end - start| is the front's position on that same scale.
        /// </summary>
        private bool DiagOnOff(bool on, int sx, int sy, int dx, int dy)
        {
            Vector2 vv = new Vector2(dx-sx, dy-sy).normalized;
            int r = frame;
            int dr = frame-tail;
            Vector2 P = r*vv + new Vector2(sx, sy);
            Vector2 dP = dr*vv + new Vector2(sx, sy);
            float maxr = Vector2.Dot(P - new Vector2(dx, dy), vv);
            float maxdr = Vector2.Dot(dP - new Vector2(dx, dy), vv);
            foreach (KeyValuePair<ComparableTuple2<int, int>,GridCell> entry in s.m_g.cells)
            {
                int i = entry.Key.Item0;
                int j = entry.Key.Item1;
                Vector2 l = new Vector2(i, j);
                float _r = Vector2.Dot(l - new Vector2(dx, dy), vv);
                // Cells behind the trailing front (frame - tail) take `!on`; cells behind the
                // leading front take `on`.
                if (tail > 0 && _r <= maxdr) s.SetCell(i, j, !on);
                else if (_r <= maxr) s.SetCell(i, j, on);
            }
            // Ends once the trailing front passes the end corner. Example: NX 40, NY 60, the
            // diagonal is about 70.7 cells long, so with tail 0 the effect finishes at frame 71.
            return (maxdr > 0.0f);
        }

        /// <summary>
        /// A ray sweeps around (cx, cy) at 2 degrees per frame, starting from direction (dx, dy).
        /// The sign of cwAngle picks the direction and its size caps the swept angle; here tail is
        /// measured in degrees.
        /// </summary>
        private bool AngleOnOff(bool on, int dx, int dy, int cx, int cy, float cwAngle=360.0f)
        {
            bool cw = cwAngle > 0f;
            if (!cw) cwAngle = -cwAngle;
            float a = (float)frame*2.0f;
            float ta = a-(float)tail;
            Vector2 n = new Vector2(dx, dy).normalized;
            foreach (KeyValuePair<ComparableTuple2<int, int>,GridCell> entry in s.m_g.cells)
            {
                int i = entry.Key.Item0;
                int j = entry.Key.Item1;
                Vector2 v = new Vector2(i-cx, j-cy).normalized;
                // Atan2 of the negated 2D cross product and the dot product gives minus the signed
                // angle from n to v, in radians. A cell exactly at the center normalizes to a zero
                // vector and gets angle 0.
                float pa = Mathf.Atan2(v.x*n.y-n.x*v.y, v.x*n.x+v.y*n.y);
                // 57.295776 converts radians to degrees. Together with the next line this maps the
                // angle from n to v into the range [0, 360), increasing counterclockwise in (i, j)
                // axes.
                pa = 180.0f + (-57.295776f*pa) % 360.0f;
                pa = (180.0f+pa)%360.0f;
                // Mirrors the angle so that a clockwise sweep also begins at n with 0.
                if (cw) pa = 360.0f-pa;
                if (tail > 0 && pa < ta && pa <= cwAngle) s.SetCell(i, j, !on);
                else if (pa < a && pa <= cwAngle) s.SetCell(i, j, on);
            }
            // Done once the trailing angle passes the cap. Example: 360 with tail 0 ends when
            // 2*frame - 0 > 360, which is frame 181.
            return ta > cwAngle;
        }
        

        // returns true at the end of the effect
        public bool ProcessFrame()
        {
            // Without a grid this returns before frame++, so the counter does not advance.
            if (s == null || s.m_g == null) return false;
            bool finished = false;
            // Each On/Off pair uses the same helper and differs only in the `on` flag. Off
            // variants sweep cells off and, with a tail, switch them back on behind the front.
            switch (e)
            {
                case (BxLightSequencerEffect.SeqUpOn):          finished = UpDownOnOff(true, true);         break;
                case (BxLightSequencerEffect.SeqUpOff):         finished = UpDownOnOff(true, false);        break;
                case (BxLightSequencerEffect.SeqDownOn):        finished = UpDownOnOff(false, true);        break;
                case (BxLightSequencerEffect.SeqDownOff):       finished = UpDownOnOff(false, false);       break;
                case (BxLightSequencerEffect.SeqRightOn):       finished = LeftRightOnOff(true, true);      break;
                case (BxLightSequencerEffect.SeqRightOff):      finished = LeftRightOnOff(true, false);     break;
                case (BxLightSequencerEffect.SeqLeftOn):        finished = LeftRightOnOff(false, true);     break;
                case (BxLightSequencerEffect.SeqLeftOff):       finished = LeftRightOnOff(false, false);    break;

                // Each diagonal is given by its start and end corners, for example (0, 0) to
                // (NX-1, NY-1) for up-right.
                case (BxLightSequencerEffect.SeqDiagUpRightOn):         finished = DiagOnOff(true, 0, 0, NX-1, NY-1);       break;
                case (BxLightSequencerEffect.SeqDiagUpRightOff):        finished = DiagOnOff(false, 0, 0, NX-1, NY-1);      break;
                case (BxLightSequencerEffect.SeqDiagUpLeftOn):          finished = DiagOnOff(true, NX-1, 0, 0, NY-1);       break;
                case (BxLightSequencerEffect.SeqDiagUpLeftOff):         finished = DiagOnOff(false, NX-1, 0, 0, NY-1);      break;
                case (BxLightSequencerEffect.SeqDiagDownRightOn):       finished = DiagOnOff(true, 0, NY-1, NX-1, 0);       break;
                case (BxLightSequencerEffect.SeqDiagDownRightOff):      finished = DiagOnOff(false, 0, NY-1, NX-1, 0);      break;
                case (BxLightSequencerEffect.SeqDiagDownLeftOn):        finished = DiagOnOff(true, NX-1, NY-1, 0, 0);       break;
                case (BxLightSequencerEffect.SeqDiagDownLeftOff):       finished = DiagOnOff(false, NX-1, NY-1, 0, 0);      break;

                // Two half-sweeps that meet at column pi, which belongs to both halves. The
                // non-short-circuit & makes both halves draw on every frame; && would skip the
                // second half whenever the first returns false. The effect ends only when both
                // halves are done.
                case (BxLightSequencerEffect.SeqMiddleOutHorizOn):      finished = LeftRightOnOff(true, true, s.pi, NX-1) & LeftRightOnOff(false, true, 0, s.pi);       break;
                case (BxLightSequencerEffect.SeqMiddleOutHorizOff):     finished = LeftRightOnOff(true, false, s.pi, NX-1) & LeftRightOnOff(false, false, 0, s.pi);     break;
                case (BxLightSequencerEffect.SeqMiddleInHorizOn):       finished = LeftRightOnOff(false, true, s.pi, NX-1) & LeftRightOnOff(true, true, 0, s.pi);       break;
                case (BxLightSequencerEffect.SeqMiddleInHorizOff):      finished = LeftRightOnOff(false, false, s.pi, NX-1) & LeftRightOnOff(true, false, 0, s.pi);     break;
                case (BxLightSequencerEffect.SeqMiddleOutVertOn):       finished = UpDownOnOff(true, true, s.pj, NY-1) & UpDownOnOff(false, true, 0, s.pj);             break;
                case (BxLightSequencerEffect.SeqMiddleOutVertOff):      finished = UpDownOnOff(true, false, s.pj, NY-1) & UpDownOnOff(false, false, 0, s.pj);           break;
                case (BxLightSequencerEffect.SeqMiddleInVertOn):        finished = UpDownOnOff(false, true, s.pj, NY-1) & UpDownOnOff(true, true, 0, s.pj);             break;
                case (BxLightSequencerEffect.SeqMiddleInVertOff):       finished = UpDownOnOff(false, false, s.pj, NY-1) & UpDownOnOff(true, false, 0, s.pj);           break;
                // Rows pj..NY-1 sweep one way and rows 0..pj sweep the other way at the same time;
                // row pj is in both ranges.
                case (BxLightSequencerEffect.SeqStripe1HorizOn):        finished = LeftRightOnOff(true, true, 0, NX-1, s.pj, NY-1) & LeftRightOnOff(false, true, 0, NX-1, 0, s.pj);    break;
                case (BxLightSequencerEffect.SeqStripe1HorizOff):       finished = LeftRightOnOff(true, false, 0, NX-1, s.pj, NY-1) & LeftRightOnOff(false, false, 0, NX-1, 0, s.pj);  break;
                case (BxLightSequencerEffect.SeqStripe2HorizOn):        finished = LeftRightOnOff(false, true, 0, NX-1, s.pj, NY-1) & LeftRightOnOff(true, true, 0, NX-1, 0, s.pj);    break;
                case (BxLightSequencerEffect.SeqStripe2HorizOff):       finished = LeftRightOnOff(false, false, 0, NX-1, s.pj, NY-1) & LeftRightOnOff(true, false, 0, NX-1, 0, s.pj);  break;
                // Columns 0..pi-1 sweep one vertical way and columns pi..NX-1 the other, so the
                // two halves do not overlap.
                case (BxLightSequencerEffect.SeqStripe1VertOn):         finished = UpDownOnOff(true, true, 0, NY-1, 0, s.pi-1) & UpDownOnOff(false, true, 0, NY-1, s.pi, NX-1);        break;
                case (BxLightSequencerEffect.SeqStripe1VertOff):        finished = UpDownOnOff(true, false, 0, NY-1, 0, s.pi-1) & UpDownOnOff(false, false, 0, NY-1, s.pi, NX-1);      break;
                case (BxLightSequencerEffect.SeqStripe2VertOn):         finished = UpDownOnOff(false, true, 0, NY-1, 0, s.pi-1) & UpDownOnOff(true, true, 0, NY-1, s.pi, NX-1);        break;
                case (BxLightSequencerEffect.SeqStripe2VertOff):        finished = UpDownOnOff(false, false, 0, NY-1, 0, s.pi-1) & UpDownOnOff(true, false, 0, NY-1, s.pi, NX-1);      break;

                case (BxLightSequencerEffect.SeqHatch1HorizOn):         finished = HatchedLeftRightOnOff(true, true);         break;
                case (BxLightSequencerEffect.SeqHatch1HorizOff):        finished = HatchedLeftRightOnOff(true, false);        break;
                case (BxLightSequencerEffect.SeqHatch2HorizOn):         finished = HatchedLeftRightOnOff(false, true);        break;
                case (BxLightSequencerEffect.SeqHatch2HorizOff):        finished = HatchedLeftRightOnOff(false, false);       break;
                case (BxLightSequencerEffect.SeqHatch1VertOn):          finished = HatchedUpDownOnOff(true, true);            break;
                case (BxLightSequencerEffect.SeqHatch1VertOff):         finished = HatchedUpDownOnOff(true, false);           break;
                case (BxLightSequencerEffect.SeqHatch2VertOn):          finished = HatchedUpDownOnOff(false, true);           break;
                case (BxLightSequencerEffect.SeqHatch2VertOff):         finished = HatchedUpDownOnOff(false, false);          break;

                // Circles are centered on the sequencer's own cell (pi, pj).
                case (BxLightSequencerEffect.SeqCircleOutOn):           finished = CircleInOutOnOff(true, true, s.pi, s.pj);    break;
                case (BxLightSequencerEffect.SeqCircleOutOff):          finished = CircleInOutOnOff(true, false, s.pi, s.pj);   break;
                case (BxLightSequencerEffect.SeqCircleInOn):            finished = CircleInOutOnOff(false, true, s.pi, s.pj);   break;
                case (BxLightSequencerEffect.SeqCircleInOff):           finished = CircleInOutOnOff(false, false, s.pi, s.pj);  break;

                // A full 360 degree turn around (pi, pj) starting from the +j direction; the sign
                // of the last argument gives the turn direction.
                case (BxLightSequencerEffect.SeqClockRightOn):          finished = AngleOnOff(true, 0, 1, s.pi, s.pj, 360.0f);      break;
                case (BxLightSequencerEffect.SeqClockRightOff):         finished = AngleOnOff(false, 0, 1, s.pi, s.pj, 360.0f);     break;
                case (BxLightSequencerEffect.SeqClockLeftOn):           finished = AngleOnOff(true, 0, 1, s.pi, s.pj, -360.0f);     break;
                case (BxLightSequencerEffect.SeqClockLeftOff):          finished = AngleOnOff(false, 0, 1, s.pi, s.pj, -360.0f);    break;
                // Half turns around the bottom-edge point (pi, 0); the reference vector sets which
                // side the sweep starts from.
                case (BxLightSequencerEffect.SeqRadarRightOn):          finished = AngleOnOff(true, -1, 0, s.pi, 0, 180.0f);    break;
                case (BxLightSequencerEffect.SeqRadarRightOff):         finished = AngleOnOff(false, -1, 0, s.pi, 0, 180.0f);    break;
                case (BxLightSequencerEffect.SeqRadarLeftOn):           finished = AngleOnOff(true, 1, 0, s.pi, 0, -180.0f);    break;
                case (BxLightSequencerEffect.SeqRadarLeftOff):          finished = AngleOnOff(false, 1, 0, s.pi, 0, -180.0f);    break;
                // Half turns around the point (pi, NY) just past the top edge.
                case (BxLightSequencerEffect.SeqWiperRightOn):          finished = AngleOnOff(true, -1, 0, s.pi, NY, -180.0f);    break;
                case (BxLightSequencerEffect.SeqWiperRightOff):         finished = AngleOnOff(false, -1, 0, s.pi, NY, -180.0f);    break;
                case (BxLightSequencerEffect.SeqWiperLeftOn):           finished = AngleOnOff(true, 1, 0, s.pi, NY, 180.0f);    break;
                case (BxLightSequencerEffect.SeqWiperLeftOff):          finished = AngleOnOff(false, 1, 0, s.pi, NY, 180.0f);    break;
                // Half turns pivoting on the left (0, pj) or right (NX, pj) edge.
                case (BxLightSequencerEffect.SeqFanLeftUpOn):           finished = AngleOnOff(true, 0, -1, 0, s.pj, -180.0f);   break;
                case (BxLightSequencerEffect.SeqFanLeftUpOff):          finished = AngleOnOff(false, 0, -1, 0, s.pj, -180.0f);  break;
                case (BxLightSequencerEffect.SeqFanLeftDownOn):         finished = AngleOnOff(true, 0, 1, 0, s.pj, 180.0f);     break;
                case (BxLightSequencerEffect.SeqFanLeftDownOff):        finished = AngleOnOff(false, 0, 1, 0, s.pj, 180.0f);    break;
                case (BxLightSequencerEffect.SeqFanRightUpOn):          finished = AngleOnOff(true, 0, -1, NX, s.pj, 180.0f);   break;
                case (BxLightSequencerEffect.SeqFanRightUpOff):         finished = AngleOnOff(false, 0, -1, NX, s.pj, 180.0f);  break;
                case (BxLightSequencerEffect.SeqFanRightDownOn):        finished = AngleOnOff(true, 0, 1, NX, s.pj, -180.0f);   break;
                case (BxLightSequencerEffect.SeqFanRightDownOff):       finished = AngleOnOff(false, 0, 1, NX, s.pj, -180.0f);  break;
                // Quarter turns pivoting on a grid corner, each starting along an edge so that the
                // 90 degrees cover the grid.
                case (BxLightSequencerEffect.SeqArcBottomLeftUpOn):     finished = AngleOnOff(true, 1, 0, 0, 0, -90.0f);        break;
                case (BxLightSequencerEffect.SeqArcBottomLeftUpOff):    finished = AngleOnOff(false, 1, 0, 0, 0, -90.0f);       break;
                case (BxLightSequencerEffect.SeqArcBottomLeftDownOn):   finished = AngleOnOff(true, 0, 1, 0, 0, 90.0f);         break;
                case (BxLightSequencerEffect.SeqArcBottomLeftDownOff):  finished = AngleOnOff(false, 0, 1, 0, 0, 90.0f);        break;
                case (BxLightSequencerEffect.SeqArcBottomRightUpOn):    finished = AngleOnOff(true, -1, 0, NX, 0, 90.0f);       break;
                case (BxLightSequencerEffect.SeqArcBottomRightUpOff):   finished = AngleOnOff(false, -1, 0, NX, 0, 90.0f);      break;
                case (BxLightSequencerEffect.SeqArcBottomRightDownOn):  finished = AngleOnOff(true, 0, 1, NX, 0, -90.0f);       break;
                case (BxLightSequencerEffect.SeqArcBottomRightDownOff): finished = AngleOnOff(false, 0, 1, NX, 0, -90.0f);      break;
                case (BxLightSequencerEffect.SeqArcTopLeftUpOn):        finished = AngleOnOff(true, 0, -1, 0, NY, -90.0f);      break;
                case (BxLightSequencerEffect.SeqArcTopLeftUpOff):       finished = AngleOnOff(false, 0, -1, 0, NY, -90.0f);     break;
                case (BxLightSequencerEffect.SeqArcTopLeftDownOn):      finished = AngleOnOff(true, 1, 0, 0, NY, 90.0f);        break;
                case (BxLightSequencerEffect.SeqArcTopLeftDownOff):     finished = AngleOnOff(false, 1, 0, 0, NY, 90.0f);       break;
                case (BxLightSequencerEffect.SeqArcTopRightUpOn):       finished = AngleOnOff(true, 0, -1, NX, NY, 90.0f);      break;
                case (BxLightSequencerEffect.SeqArcTopRightUpOff):      finished = AngleOnOff(false, 0, -1, NX, NY, 90.0f);     break;
                case (BxLightSequencerEffect.SeqArcTopRightDownOn):     finished = AngleOnOff(true, -1, 0, NX, NY, -90.0f);     break;
                case (BxLightSequencerEffect.SeqArcTopRightDownOff):    finished = AngleOnOff(false, -1, 0, NX, NY, -90.0f);    break;
                // Two half turns around (pi, pj) from opposite starting directions, drawn together
                // with & so that both arms advance on every frame.
                case (BxLightSequencerEffect.SeqScrewRightOn):          finished = AngleOnOff(true, 0, 1, s.pi, s.pj, 180.0f) & AngleOnOff(true, 0, -1, s.pi, s.pj, 180.0f);      break;
                case (BxLightSequencerEffect.SeqScrewRightOff):         finished = AngleOnOff(false, 0, 1, s.pi, s.pj, 180.0f) & AngleOnOff(false, 0, -1, s.pi, s.pj, 180.0f);    break;
                case (BxLightSequencerEffect.SeqScrewLeftOn):           finished = AngleOnOff(true, 0, 1, s.pi, s.pj, -180.0f) & AngleOnOff(true, 0, -1, s.pi, s.pj, -180.0f);    break;
                case (BxLightSequencerEffect.SeqScrewLeftOff):          finished = AngleOnOff(false, 0, 1, s.pi, s.pj, -180.0f) & AngleOnOff(false, 0, -1, s.pi, s.pj, -180.0f);  break;

                case (BxLightSequencerEffect.SeqAllOff):                finished = AllOnOff(false);     break;
                case (BxLightSequencerEffect.SeqAllOn):                 finished = AllOnOff(true);      break;

                case (BxLightSequencerEffect.SeqBlinking): break;   // see BxLightSequencer.Play

                case (BxLightSequencerEffect.SeqRandom):                finished = Randomize();         break;
                // Only waits. Example: interval 10 and pause 500 finish at frame 51, the first
                // frame where frame*interval exceeds 500.
                case (BxLightSequencerEffect.SeqDoNothing):             finished = frame*interval > pause; break;
                case (BxLightSequencerEffect.SeqListOrder):             finished = Ordered();           break;

                case (BxLightSequencerEffect.SeqRandomEffect): break;   // see BxLightSequencer.Play

                // An unhandled kind logs a warning and ends at once, so the queue moves on.
                default: Utils.U3DP_Debug(Utils.DebugType.Warning, "Effect " + e + " is not yet implemented", 5); finished = true;break;
            }
            // increase the frame counter, which allow much easier animation scripting
            frame++;
            return finished;
        }

        // randomize list
        private bool Randomize()
        {
            // Flips `tail` randomly chosen lamps from m_list on each frame, without using the
            // grid. The same lamp can be picked more than once in a frame.
            for (int n = 0; n < tail && s.m_list.Count > 0; ++n)
            {
                // Random.Range with int arguments excludes the upper bound, so the index stays
                // inside m_list; an empty list toggles nothing.
                int i = UnityEngine.Random.Range(0, s.m_list.Count);
                s.m_list[i].OverrideState(!s.m_list[i].GetState());
            }
            // Runs until elapsed frames times interval exceed pause, which is why Play forces
            // repeat to 1 for this effect.
            return frame*interval > pause;
        }

        // List order
        private bool Ordered()
        {
            // Lights lamps in list order, one per frame, and switches off the lamp `tail`
            // positions earlier. Example: 8 lamps and tail 2 finish at frame 10; with tail 0
            // nothing is switched off and the effect ends at frame 8.
            int i = frame;
            int ti = i-tail;
            if (i >= 0 && i < s.m_list.Count) s.m_list[i].OverrideState(true);
            if (tail > 0 && ti >= 0 && ti < s.m_list.Count) s.m_list[ti].OverrideState(false);
            return ti >= s.m_list.Count;
        }
    }

    // effect queue: a list of things to do in a series
    private Queue<Effect> m_queue = new Queue<Effect>();      // futur
    /// <summary>
    /// The effect being played. Null means the next ProcessFrame dequeues, or fires the empty
    /// callback if the queue is empty.
    /// </summary>
    private Effect m_current = null;                          // currently executing

    public delegate void EmptyCallback();
    /// <summary>
    /// Called each time ProcessFrame finds neither a current effect nor a queued one. A handler may
    /// call Play to continue the show.
    /// </summary>
    protected EmptyCallback m_emptyCB;
    public EmptyCallback EmptyCB
    {
        get { return m_emptyCB; }
        set { m_emptyCB = value;}
    }

    // all the main thing is here
    private void ProcessFrame()
    {
        // queue start or stop if no current effect
        if (m_current == null)
        {
            
            // The empty branch returns without calling Invoke, so the frame loop stops here until
            // Play schedules it again.
            if (m_queue.Count == 0)
            {
                // notify owner that the queue is now empty, so the user can script the next steps better than a simple "repeat"
                if (m_emptyCB != null) m_emptyCB();

                m_current = null;
                return;
            }
            m_current = m_queue.Dequeue();
        }

        // Draws one frame of the current effect and reports whether it has finished.
        bool end = m_current.ProcessFrame();

        // finished ?
        float nextCall = m_current.interval;
        // Restores the lamps only when the finished effect was the last one queued and is not
        // SeqAllOn or SeqAllOff. After those two, the lamps stay in override mode with the forced
        // state.
        if (end)
        {
            // the SeqRandom effect and the SeqDoNothing effect are special case because the 'pause' time should be added only at the end
            if (m_current.e != BxLightSequencerEffect.SeqRandom && m_current.e != BxLightSequencerEffect.SeqDoNothing) nextCall += m_current.pause;

            // special care for last effect call (the one that will stop the sequencer) to restore the state of all lights as they were before
            if (m_queue.Count == 0 && m_current.e != BxLightSequencerEffect.SeqAllOn && m_current.e != BxLightSequencerEffect.SeqAllOff) RestoreStates();
            m_current = null;
        }
        // Converts ms to seconds and multiplies by Time.timeScale. Example: interval 10 and pause
        // 200 give 0.21 s at a time scale of 1.
        nextCall *= 0.001f * Time.timeScale;
        // Self-scheduling is what keeps the queue running; StopPlay cancels this pending call.
        Invoke("ProcessFrame", nextCall);
    }
    
    // add some thing to do in queue
    public void Play(BxLightSequencerEffect effect, int tailLength=0, int repeat=1, int pause=0, string soundEffect="")
    {

        // entirely control the 'states' of all lights during the sequence (BxActivable->overrideMode=TRUE)
        foreach (BxActivable a in m_list) a.m_overrideMode = true;
        
        // special case where we let the code send random effect ID to the sequencer (mostly test cases)
        if (effect == BxLightSequencerEffect.SeqRandomEffect) effect = (BxLightSequencerEffect)UnityEngine.Random.Range(0, 83);
        // SeqRandomEffect becomes an enum value from 0 to 82, since the integer Random.Range
        // excludes its upper bound. Time-based effects are not repeated because pause already sets
        // their length.
        if (effect == BxLightSequencerEffect.SeqRandom || effect == BxLightSequencerEffect.SeqDoNothing) repeat = 1;

        // compound effect, add plenty of effects in the queue
        if (effect == BxLightSequencerEffect.SeqBlinking)
        {
            // Blinking expands into repeat pairs of SeqAllOn and SeqAllOff, each with its own
            // pause; for example, repeat 3 queues 6 single-frame effects. The nested Play calls
            // also set override mode again.
            for (int k = 0; k < repeat; ++k)
            {
                Play(BxLightSequencerEffect.SeqAllOn, 0, 1, pause, soundEffect);
                Play(BxLightSequencerEffect.SeqAllOff, 0, 1, pause, soundEffect);       // note: using '1' will restore the states at the end, it's normal
            }
        }
        else
        {
            // Queues one independent Effect per repetition, each with its frame counter at 0 and
            // the update interval current at this moment.
            for (int k = 0; k < repeat; ++k)
            {
                // The constructor reads m_g and pi/pj, so Play must not be called before this
                // component's Awake.
                Effect item = new Effect(this);
                item.e = effect;
                item.interval = m_updateInterval;
                item.tail = tailLength;
                item.pause = pause;
                m_queue.Enqueue(item);
            }
        }

        // make sure it's starter
        if (!IsInvoking("ProcessFrame")) Invoke("ProcessFrame", 0f);
    }

    // stop whatever is playing
    public void StopPlay()
    {
        // remove all effects in queue
        m_queue.Clear();
        // Drops the running effect mid-sweep; cells already changed are then overwritten by
        // RestoreStates.
        m_current = null;
        // Without the cancel, a pending ProcessFrame would find an empty queue and fire the empty
        // callback.
        if (IsInvoking("ProcessFrame")) CancelInvoke("ProcessFrame");

        // restore every thing
        RestoreStates();
    }

    // restore state of all lights after a sequencer has element
    protected void RestoreStates()
    {
        // Writes each lamp's GetState() back through OverrideState, then clears override mode so
        // the lamp returns to normal control.
        foreach (BxActivable a in m_list)
        {
            a.OverrideState(a.GetState());
            a.m_overrideMode = false;
        }
    }

    // static name lookup for sequencers
    public static BxLightSequencer Find(string name, bool create = true)
    {
        // Looks only under the "LightSequencers" object. A missing object returns null even when
        // create is true.
        GameObject go = GameObject.Find("LightSequencers/" + name);
        if (go == null) return null;
        BxLightSequencer sequencer = go.GetComponent<BxLightSequencer>();
        // Adding the component runs its Awake, which loads the grid cell and the light list.
        if (create && sequencer == null) sequencer = go.AddComponent<BxLightSequencer>();
        return sequencer;
    }

    // prepare the script
    private void Awake()
    {
        // init static grid if necessary
        if (!m_areGridsInitialized) InitGrids();
        // The choice depends only on whether the hierarchy path contains "TRANSLITE". The grids
        // must already exist here because ProjectOnGrid reads them next.
        m_g = Utils.GetGameObjectPath(base.gameObject).Contains("TRANSLITE") ? m_TRgrid : m_PFgrid;

        // precompute the grid indexes for the script
        ProjectOnGrid(this.transform.position, m_g, out pi, out pj);

        // want to use the FP files or not ?
        fpImport = GetComponent<FP_LightSequencer>();
        // Without an FP import the default timing stays and m_list stays empty, so effects change
        // cell states but override no lamps.
        if (fpImport == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to locate FP_LightSequencer script for " + gameObject.name, 5);
            return;
        }

        // data read from FP import, can be changed afterwards
        m_updateInterval = fpImport.update_interval;
        // FP stores the flag as a number; any positive value enables blinking.
        m_flasherBlink = fpImport.flasher_blink>0;
        m_flasherBlinkInterval = fpImport.blink_interval;
        m_includeTransliteLights = fpImport.include_translite_light;

        // Runs last, after the timing values are loaded.
        FillList(fpImport.light_list);
    }

    // fill list of lights to affect from the actual file on disk and cache it
    private void FillList(string lightListName)
    {
        // Clearing first makes another call replace the list rather than add to it.
        m_list.Clear();
        // Lamp names that do not resolve, or objects without a BxActivable, are skipped without
        // warning; a name listed twice is added twice.
        GameObject go = GameObject.Find("LIGHTLISTS/" + lightListName);
        if (go != null)
        { 
            // use FP file
            LightList list = go.GetComponent<LightList>();
            if (list != null)
            {
                foreach (string n in list.lights)
                {
                    GameObject go2 = GameObject.Find(n);
                    if (go2 != null)
                    {
                        BxActivable b = go2.GetComponent<BxActivable>();
                        if (b != null) m_list.Add(b);
                    }
                }
            }
        }
    }

    // utility private section
    private static bool ProjectOnGrid(Vector3 ap, BxLightSequencer.Grid g, out int i, out int j)
    {
        // Removes the position's component along the normal to drop it onto the grid plane, then
        // measures along dx and dy from the corner bl.
        float norm = Vector3.Dot(ap - g.bl, g.norm);
        Vector3 ppts = ap - g.norm * norm;
        float di = Vector3.Dot(ppts - g.bl, g.dx);
        float dj = Vector3.Dot(ppts - g.bl, g.dy);
        // Floor, not truncation, so positions just before the corner give -1 and are rejected.
        // Example: di 37.5 with a cell width of 15 gives i = 2.
        i = Mathf.FloorToInt(di / g.cellW);
        j = Mathf.FloorToInt(dj / g.cellH);
        // The out values are set even when this returns false, and Awake uses them in that case.
        return i >= 0 && i < g.NX && j >= 0 && j < g.NY;
    }

    // prepare a grid repsersentation of the light on the table
    private static Grid InitGrid(GameObject o, Vector3 up, Vector3 dir)
    {
        BxLightSequencer.Grid g = new Grid();

        // The trigger collider's size and center give the grid's extent and middle.
        BoxCollider boxCollider = o.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;

        // direction and normalized normal of the grid from BS to WS, can be flipped manually
        g.norm = o.transform.TransformDirection(up).normalized;

        // BS(out) = WS(in) : Transform from Grid's reference frame to WS
        float d1 = 0.5f * (o.transform.TransformPoint(new Vector3(boxCollider.size.x, 0, 0)) - o.transform.TransformPoint(new Vector3(-boxCollider.size.x, 0, 0))).magnitude;
        // d1 is the world length of the collider's local x extent. d2 is the world length of its
        // extent along dir; with dir (0, 0, -1) the component-wise product reduces to size.z.
        float d2 = 0.5f * (o.transform.TransformPoint(dir * new Vector3(dir.x * boxCollider.size.x, dir.y * boxCollider.size.y, dir.z * boxCollider.size.z).magnitude) - o.transform.TransformPoint(-dir * new Vector3(dir.x * boxCollider.size.x, dir.y * boxCollider.size.y, dir.z * boxCollider.size.z).magnitude)).magnitude;
        g.size = new Vector2(d1, d2);

        // dy follows dir in world space; dx is derived from norm and dy so that the axes stay
        // perpendicular.
        g.dy = o.transform.TransformDirection(dir).normalized;
        g.dx = Vector3.Cross(g.norm, g.dy).normalized;
        // bl is taken from the collider center so that the grid is centered on the object.
        g.bl = o.transform.TransformPoint(boxCollider.center) - g.dx * g.size.x * 0.5f - g.dy * g.size.y * 0.5f;

        // want about 15 mm / cell in both direction
        int ni = (int)(g.size.x / 15.0f);
        // Truncation leaves a strip under 15 units wide past the last cell on the far side; lamps
        // there map to i = NX or j = NY and are dropped.
        int nj = (int)(g.size.y / 15.0f);
        g.cells = new Sparse2DMatrix<int, int, GridCell>(null);
        g.NX = ni;
        g.NY = nj;
        g.cellW = 15.0f;
        g.cellH = 15.0f;

        // Collects the lamps first and projects them in a second loop.
        Dictionary<BxActivable, Vector3> baList = new Dictionary<BxActivable, Vector3>();

        // Takes every BxBasicLamp under TABLE, not just this sequencer's list, because all
        // sequencers share the grid.
        foreach (BxBasicLamp bxLamp in GameObject.Find("TABLE").GetComponentsInChildren<BxBasicLamp>())
        {
            Vector3 lightPosition = bxLamp.gameObject.transform.position;
            if (bxLamp.gameObject.transform.FindChild("Halo(Clone)")) lightPosition = bxLamp.gameObject.transform.FindChild("Halo(Clone)").position;
            // Checked after "Halo(Clone)", so a "_Halo" child wins when both exist; otherwise the
            // lamp's own position is used.
            if (bxLamp.gameObject.transform.FindChild("_Halo")) lightPosition = bxLamp.gameObject.transform.FindChild("_Halo").position;
            baList.Add(bxLamp, lightPosition);
        }
        foreach (KeyValuePair<BxActivable, Vector3> val in baList)
        {
            int i, j;
            // Lamps outside the grid are left out; a cell is created when its first lamp arrives.
            if (ProjectOnGrid(val.Value, g, out i, out j))
            {
                if (g.cells[i, j] == null) g.cells[i, j] = new GridCell();
                g.cells[i, j].list.Add(val.Key);
            }
        }   
        return g;
    }

    // create the grids for the pf and tr
    private static void InitGrids()
    {
        // Playfield: the normal is up and rows run toward -z. Translite: the normal is +z and rows
        // run up. Both objects must exist when the first sequencer wakes.
        m_PFgrid = InitGrid(GameObject.Find("TABLE/Playfield"), Vector3.up, Vector3.back);
        m_TRgrid = InitGrid(GameObject.Find("TABLE/TRANSLITE"), -Vector3.back, Vector3.up);
        m_areGridsInitialized = true;
    }

    // grid access
    private bool GetCell(int i, int j)
    {
        // Cells with no lamps read as off.
        if (m_g == null || m_g.cells[i, j] == null) return false;
        return m_g.cells[i, j].state;
    }
    private void SetCell(int i, int j, bool s)
    {
        // Writes to missing or out-of-range cells are ignored, which lets effects address any
        // index without bounds checks.
        if (m_g == null || m_g.cells[i, j] == null) return;
        m_g.cells[i, j].state = s;
        UpdateCell(i, j);
        // When a debug object is attached it turns translucent yellow when on and translucent blue
        // when off.
        if (m_g.cells[i, j].debug != null) m_g.cells[i, j].debug.renderer.material.color = new Color(s ? 1 : 0.5f, s ? 1 : 0.5f, s ? 0 : 1, s ? 0.5f : 0.3f);
    }

    private void UpdateCell(int i, int j)
    {
        foreach (BxActivable a in m_g.cells[i, j].list)
        {
            // The cell state is shared by all sequencers, but each one overrides only the lamps in
            // its own m_list.
            if (m_list.Contains(a)) a.OverrideState(m_g.cells[i, j].state);
        }
    }
}
