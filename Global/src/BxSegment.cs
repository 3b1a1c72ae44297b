/*
 * Emulates a segmented character display whose digits each have 18 switchable segments. Awake
 * reads the settings from FP_Segment, cuts the segment texture sheet into 20 pieces, builds the
 * character table and gives each faceplate child a BxDigit. QueueText turns a text and an effect
 * into an Effect holding the previous text and the new one, queues it and starts the timed
 * ProcessFrame loop. Each tick lets the current Effect rewrite mixed_buffer, DrawBuffer copies
 * that to the segment renderers, and the loop runs until the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BxSegment : BxBehaviour
{
    public FP_Segment fpImport;
    public delegate void EmptyCallback();
    /// <summary>
    /// Milliseconds per effect frame; it also scales StartDelay and the frame time that QueueText
    /// subtracts from TimeOn.
    /// </summary>
    protected int m_updateInterval;
    public int m_nbDigits;
    /// <summary>
    /// 0 pads on the right, 1 centres and 2 pads on the left, as AddToBuffer applies it.
    /// </summary>
    protected int m_alignment;
    protected int m_slow_blink_speed;
    protected int m_fast_blink_speed;
    protected int m_boredom_delay;
    protected int m_style;
    protected Color m_lit_color;
    /// <summary>
    /// One additive material handed to every digit of this display.
    /// </summary>
    private Material m_material = new Material(Shader.Find("Particles/Additive"));
    private int m_texture_width = 128;
    private int m_texture_height = 204;
    public Texture2D SegmentTex;
    protected List<BxDigit> DigitList = new List<BxDigit>();
    /// <summary>
    /// Maps a character code to 18 segment flags. Buffers hold these arrays by reference, which the
    /// masked blink relies on.
    /// </summary>
    private Dictionary<int, bool[]> m_ASCII;
    private Texture2D[] m_segments_textures;

    /// <summary>
    /// What the digits show now, one flag array per digit; effects rewrite it and DrawBuffer shows
    /// it, and it holds m_nbDigits entries between frames.
    /// </summary>
    public List<bool[]> mixed_buffer;

    /// <summary>
    /// One queued text and its transition. buffer holds the text being replaced and buffer_next the
    /// new one, each m_nbDigits long after AddToBuffer, and ProcessFrame advances one frame and
    /// returns true when the effect is done.
    /// </summary>
    protected class Effect
    {
        public BxSegmentEffect e;
        public int tail = 0;
        /// <summary>
        /// Milliseconds added after the last frame before the next effect starts.
        /// </summary>
        public int pause = 0;
        public AudioClip sound = null;
        /// <summary>
        /// Milliseconds added before this effect once the previous one finishes.
        /// </summary>
        public int start_delay = 0;
        public List<bool[]> buffer = new List<bool[]>();
        public List<bool[]> buffer_next = new List<bool[]>();
        public string text_string;
        public bool FlushQueue = false;
        public int interval = 10;
        public bool visible = false;
        public float step_time = 0;
        /// <summary>
        /// Progress counter whose meaning depends on the effect: frames done for scrolls and wipes
        /// (starting at 1, or at 0 for scroll in and out), and frames left for blinks.
        /// </summary>
        public int over = 0;
        private int frame = 0;
        BxSegment s;

        public Effect(BxSegment segment)
        {
            s = segment;
        }

        private bool AllOnOff(bool on)
        {
            return true;
        }

        private bool NoScroll()
        {
            return true;
        }

        /// <summary>
        /// Ends on the first call that finds nothing left to move, using the caught index error as
        /// the end signal, so a scroll takes one frame more than there are digits and the last
        /// frame is unchanged.
        /// </summary>
        private bool ScrollLeftRight(bool left, bool ov)
        {
            if (ov)
            {
                if (left)
                {
                    try
                    {
                        s.mixed_buffer.RemoveAt(s.m_nbDigits - over);
                    }
                    catch
                    {
                        return true;
                    }
                    s.mixed_buffer.Add(buffer_next[0]); buffer_next.RemoveAt(0);
                    over++;
                }
                else
                {
                    try
                    {
                        s.mixed_buffer.RemoveAt(over - 1);
                    }
                    catch
                    {
                        return true;
                    }
                    s.mixed_buffer.Insert(0, buffer_next[buffer_next.Count - 1]); buffer_next.RemoveAt(buffer_next.Count - 1);
                    over++;
                }
            }
            else
            {
                // A plain scroll shifts every digit by one: the next new digit enters at one end
                // and the oldest leaves at the other.
                if (left) { try { s.mixed_buffer.Add(buffer_next[0]); } catch { return true; } s.mixed_buffer.RemoveAt(0); buffer_next.RemoveAt(0); }
                else { try { s.mixed_buffer.Insert(0, buffer_next[buffer_next.Count - 1]); } catch { return true; } s.mixed_buffer.RemoveAt(s.mixed_buffer.Count - 1); buffer_next.RemoveAt(buffer_next.Count - 1); }
            }
            return s.mixed_buffer.Count < s.m_nbDigits;
        }

        // Segments row by row from the top: the bars (left and right halves) and between them the
        // verticals (left, centre, right, then the left and right diagonals).
        static int[][] s_rows = { new int[] { 0, 0 }, new int[] { 7, 10, 2, 12, 13 }, new int[] { 8, 9 }, new int[] { 6, 11, 3, 14, 15 }, new int[] { 4, 4 } };

        /// <summary>
        /// Moves the texts by half a digit at a time, so that bars land on bars and verticals on
        /// verticals: three steps over the 19 frames. Counted from the side the text leaves by, the
        /// old text has rows 0 to 4, a blank row 5 follows and the new text has rows 6 to 10; with ov
        /// the old text stays in place under the new one. Dots and commas show on the last frame.
        /// </summary>
        private bool ScrollUpDown(bool up, bool ov)
        {
            for (int x = 0; x < s.m_nbDigits; x++)
            {
                bool[] d = new bool[18];
                for (int r = 0; r < 5; r++)
                {
                    // a counts the digit's row r from the side the text leaves by; row t shows there.
                    int a = up ? r : 4 - r;
                    // The step 3 * over / 19 is 0 for over 1 to 6, 1 for 7 to 12 and 2 for 13 to
                    // 18, moving rows by 0, 2 or 4. Going up at step 1, row 0 shows old row 2, row
                    // 3 the blank and row 4 new row 0.
                    int t = a + 2 * (3 * over / 19);
                    if (t == 5 && !ov)
                        continue;
                    bool[] c = t > 5 ? buffer_next[x] : buffer[x];
                    int f = t > 5 ? t - 6 : (ov ? a : t);
                    for (int i = 0; i < s_rows[r].Length; i++)
                        d[s_rows[r][i]] |= c[s_rows[up ? f : 4 - f][i]];
                }
                // Frame 19 copies the new digit arrays as they are.
                s.mixed_buffer[x] = over < 19 ? d : buffer_next[x];
            }
            over++;
            // Nineteen calls in all, the same 19 frames QueueText charges to these effects.
            return over > 19;
        }

        /// <summary>
        /// Works on half the digits from each end at once. In: the old halves slide to the centre
        /// and vanish there while the new text enters from both edges, so on 4 digits ABCD to WXYZ
        /// runs ABCD, XADY, WXYZ. Out: the old halves leave at the edges while the new text grows
        /// from the centre, giving ABCD, BWZC, WXYZ.
        /// </summary>
        private bool ScrollInOut(bool In)
        {
            if (s.m_nbDigits % 2 == 0)
            {
                int im = s.m_nbDigits / 2;
                if (In)
                {
                    for (int x = 0; x < im; x++)
                    {
                        if (x >= over)
                        {
                            s.mixed_buffer[x] = buffer[x - over];
                            s.mixed_buffer[s.m_nbDigits - 1 - x] = buffer[s.m_nbDigits - 1 - x + over];
                        }
                        else
                        {
                            s.mixed_buffer[x] = buffer_next[im - over + x];
                            s.mixed_buffer[s.m_nbDigits - 1 - x] = buffer_next[s.m_nbDigits - 1 - x + over - im];
                        }
                    }
                }
                else
                {
                    for (int x = 0; x < im; x++)
                    {
                        if (x + over >= im)
                        {
                            s.mixed_buffer[x] = buffer_next[x + over - im];
                            s.mixed_buffer[s.m_nbDigits - 1 - x] = buffer_next[s.m_nbDigits - 1 - x - over + im];
                        }
                        else
                        {
                            s.mixed_buffer[x] = buffer[x + over];
                            s.mixed_buffer[s.m_nbDigits - 1 - x] = buffer[s.m_nbDigits - 1 - x - over];
                        }
                    }
                }
                over++;
                return over > im;
            }
            else
            {
                // With an odd digit count there is no split, so the new text replaces the old in
                // one frame.
                for (int x = 0; x < s.m_nbDigits; x++)
                {
                    s.mixed_buffer[x] = buffer_next[x];
                }
            }
            return true;
        }

        /// <summary>
        /// Alternates starting with the off frame; over counts frames down, and the effect ends
        /// only after an on frame. With over 4 it runs off, on, off, on; with 3 it adds a fourth
        /// frame to end on the text.
        /// </summary>
        private bool Blink(bool mask)
        {
            if (mask == false)
            {
                if (visible == true)
                {
                    for (int x = 0; x < s.m_nbDigits; x++)
                        s.mixed_buffer[x] = buffer[x];
                }
                else
                {
                    for (int x = 0; x < s.m_nbDigits; x++)
                        s.mixed_buffer[x] = s.m_ASCII[32];
                }
            }
            else
            {
                if (visible == true)
                {
                    for (int x = 0; x < s.m_nbDigits; x++)
                        s.mixed_buffer[x] = buffer[x];
                }
                else
                {
                    // Masked: digits where the new text is a space keep the old character and the
                    // others go blank. The check compares references, matching slots that hold the
                    // table's space array.
                    for (int x = 0; x < s.m_nbDigits; x++)
                    {
                        if (buffer_next[x] == s.m_ASCII[32])
                            s.mixed_buffer[x] = buffer[x];
                        else
                            s.mixed_buffer[x] = s.m_ASCII[32];
                    }
                }
            }
            visible = !visible;
            over--;
            return (over <= 0) && (visible == false);
        }

        /// <summary>
        /// Puts one digit of the new text a frame in place of the old one, from the left or the right.
        /// </summary>
        private bool WipeLeftRight(bool left)
        {
            // over starts at 1, so left fills digits 0, 1 and onward, and right fills from
            // m_nbDigits - 1 downward. On 4 digits it ends after the fourth frame.
            int x = left ? over - 1 : s.m_nbDigits - over;
            s.mixed_buffer[x] = buffer_next[x];
            over++;
            return over > s.m_nbDigits;
        }

        public bool ProcessFrame()
        {
            bool finished = false;
            switch (e)
            {
                case BxSegmentEffect.seNone:
                    // The text was copied onto the digits when the effect was dequeued, so it ends
                    // in one frame.
                    finished = NoScroll();
                    break;
                case BxSegmentEffect.seScrollLeft:
                    finished = ScrollLeftRight(true, false);
                    break;
                case BxSegmentEffect.seScrollLeftOver:
                    finished = ScrollLeftRight(true, true);
                    break;
                case BxSegmentEffect.seScrollRight:
                    finished = ScrollLeftRight(false, false);
                    break;
                case BxSegmentEffect.seScrollRightOver:
                    finished = ScrollLeftRight(false, true);
                    break;
                case BxSegmentEffect.seScrollUp:
                    finished = ScrollUpDown(true, false);
                    break;
                case BxSegmentEffect.seScrollUpOver:
                    finished = ScrollUpDown(true, true);
                    break;
                case BxSegmentEffect.seScrollDown:
                    finished = ScrollUpDown(false, false);
                    break;
                case BxSegmentEffect.seScrollDownOver:
                    finished = ScrollUpDown(false, true);
                    break;
                case BxSegmentEffect.seScrollIn:
                    finished = ScrollInOut(true);
                    break;
                case BxSegmentEffect.seScrollOut:
                    finished = ScrollInOut(false);
                    break;
                case BxSegmentEffect.seBlink:
                case BxSegmentEffect.seBlinkFast:
                    finished = Blink(false);
                    break;
                case BxSegmentEffect.seBlinkMask:
                case BxSegmentEffect.seBlinkMaskFast:
                    finished = Blink(true);
                    break;
                case BxSegmentEffect.seWipeLeft:
                    finished = WipeLeftRight(true);
                    break;
                case BxSegmentEffect.seWipeRight:
                    finished = WipeLeftRight(false);
                    break;
                default:
                    // An effect without a case logs a warning and ends at once, leaving its old
                    // text on the digits.
                    Utils.U3DP_Debug(Utils.DebugType.Warning, "Segment Effect " + e + " is not yet implemented", 5);
                    finished = true;
                    break;
            }
            frame++;

            return finished;
        }

    };

    Queue<Effect> m_queue = new Queue<Effect>();
    Effect m_current = null;
    Effect m_prev = null;
    protected EmptyCallback m_emptyCB;

    void Awake()
    {
        fpImport = GetComponent("FP_Segment") as FP_Segment;
        if (fpImport == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to locate FP_Segment script for " + gameObject.name, 5);
            return;
        }

        m_nbDigits = fpImport.nbdigits;
        m_lit_color = fpImport.lit_color;
        m_alignment = fpImport.alignment;
        m_updateInterval = fpImport.update_interval;
        m_style = fpImport.style;
        m_slow_blink_speed = fpImport.slow_blink_speed;
        m_fast_blink_speed = fpImport.fast_blink_speed;
        m_boredom_delay = fpImport.boredom_delay;
        DigitList = new List<BxDigit>();

        SegmentTex = Resources.Load("BITMAP/segment" + m_style) as Texture2D;

        m_ASCII = new Dictionary<int, bool[]>();
        m_segments_textures = new Texture2D[20];
        Color[] p = new Color[m_texture_width * m_texture_height];
        int o = 0;
        // Cuts the sheet into 5 rows of 4 pieces of 128 by 204, numbered left to right from the
        // top row, since Unity's pixel rows count from the bottom; the sheet must be at least 512
        // by 1020.
        for (int j = 4; j > -1; j--)
        {
            for (int i = 0; i < 4; i++)
            {
                m_segments_textures[o] = new Texture2D(m_texture_width, m_texture_height);
                p = SegmentTex.GetPixels(i * m_texture_width, j * m_texture_height, m_texture_width, m_texture_height);
                m_segments_textures[o].SetPixels(0, 0, m_texture_width, m_texture_height, p);
                m_segments_textures[o].Apply();
                o++;
            }
        }

        Create_ASCII();

        Transform digitTransform = null;
        for (int i = 0; i < m_nbDigits; i++)
        {
            // Each digit needs a child named faceplate/0 up to faceplate/{m_nbDigits - 1};
            // FindChild gives null for a missing one.
            digitTransform = transform.FindChild("faceplate/" + i);
            BxDigit nd = digitTransform.gameObject.AddComponent<BxDigit>();
            nd.Create(i, m_texture_width/4, m_lit_color, m_material, m_segments_textures);
            DigitList.Add(nd);
        }

        // Starts with spaces so the effects and DrawBuffer have one entry per digit from the first
        // frame.
        mixed_buffer = new List<bool[]>();
        for (int u = 0; u < m_nbDigits; u++)
        {
            mixed_buffer.Add(m_ASCII[32]);
        }
    }

    /// <summary>
    /// Flag x switches renderer x of the digit's batons, so there must be at least 18 of them.
    /// </summary>
    private void SetDigitValue(BxDigit digit, bool[] val)
    {
        for (int x = 0; x < 18; x++)
            digit.batons[x].renderer.enabled = val[x];
    }

    private void DrawBuffer()
    {
        for (int i = 0; i < mixed_buffer.Count; i++)
        {
            
            SetDigitValue(DigitList[i], mixed_buffer[i]);
        }
    }


    /// <summary>
    /// Flag i is set when bit i of SegmentMask is set, and bits 18 and up are ignored. The call
    /// replaces any existing shape with a new array, and buffers already queued keep the old one.
    /// </summary>
    public void SetCharShape(int Character, int SegmentMask)
    {
        bool[] value = new bool[18];
        for (int i = 0; i < 18; i++)
        {
            if (((1 << i) & SegmentMask) > 0)
            {
                value[i] = true;
            }
            else
            {
                value[i] = false;
            }
        }
        if (m_ASCII.ContainsKey(Character))
            m_ASCII[Character] = value;
        else
            m_ASCII.Add(Character, value);
    }

    /// <summary>
    /// Lowercase letters reuse the uppercase masks, and style 1 picks a different shape for the
    /// digit 1. Codes not listed here have no entry.
    /// </summary>
    private void Create_ASCII()
    {
        SetCharShape(32, 0); //  
        SetCharShape(33, 3072); // !
        SetCharShape(36, 3993); // $
        SetCharShape(37, 62344); // %
        SetCharShape(38, 33757); // &
        SetCharShape(40, 209); // (
        SetCharShape(41, 29); // )
        SetCharShape(42, 65280); // *
        SetCharShape(43, 3840); // +
        SetCharShape(44, 131072); // ,
        SetCharShape(45, 768); // -
        SetCharShape(46, 65536); // .
        SetCharShape(47, 24576); // /
        SetCharShape(48, 221); // 0
        if (m_style == 1)
        {
            SetCharShape(49, 3072); // 1
        }
        else
        {
            SetCharShape(49, 12); // 1
        }
        SetCharShape(50, 853); // 2
        SetCharShape(51, 797); // 3
        SetCharShape(52, 908); // 4
        SetCharShape(53, 921); // 5
        SetCharShape(54, 985); // 6
        SetCharShape(55, 13); // 7
        SetCharShape(56, 989); // 8
        SetCharShape(57, 925); // 9
        SetCharShape(65, 973); // A
        SetCharShape(66, 3869); // B
        SetCharShape(67, 209); // C
        SetCharShape(68, 3101); // D
        SetCharShape(69, 977); // E
        SetCharShape(70, 961); // F
        SetCharShape(71, 729); // G
        SetCharShape(72, 972); // H
        SetCharShape(73, 3089); // I
        SetCharShape(74, 92); // J
        SetCharShape(75, 41408); // K
        SetCharShape(76, 208); // L
        SetCharShape(77, 12492); // M
        SetCharShape(78, 37068); // N
        SetCharShape(79, 221); // O
        SetCharShape(80, 965); // P
        SetCharShape(81, 32989); // Q
        SetCharShape(82, 33733); // R
        SetCharShape(83, 921); // S
        SetCharShape(84, 3073); // T
        SetCharShape(85, 220); // U
        SetCharShape(86, 24768); // V
        SetCharShape(87, 49356); // W
        SetCharShape(88, 61440); // X
        SetCharShape(89, 28672); // Y
        SetCharShape(90, 24593); // Z
        SetCharShape(97, 973); // a
        SetCharShape(98, 3869); // b
        SetCharShape(99, 209); // c
        SetCharShape(100, 3101); // d
        SetCharShape(101, 977); // e
        SetCharShape(102, 961); // f
        SetCharShape(103, 729); // g
        SetCharShape(104, 972); // h
        SetCharShape(105, 3089); // i
        SetCharShape(106, 92); // j
        SetCharShape(107, 41408); // k
        SetCharShape(108, 208); // l
        SetCharShape(109, 12492); // m
        SetCharShape(110, 37068); // n
        SetCharShape(111, 221); // o
        SetCharShape(112, 965); // p
        SetCharShape(113, 32989); // q
        SetCharShape(114, 33733); // r
        SetCharShape(115, 921); // s
        SetCharShape(116, 3073); // t
        SetCharShape(117, 220); // u
        SetCharShape(118, 24768); // v
        SetCharShape(119, 49356); // w
        SetCharShape(120, 61440); // x
        SetCharShape(121, 28672); // y
        SetCharShape(122, 24593); // z
        SetCharShape(126, 41472); // ~
    }

    /// <summary>
    /// Called from ProcessFrame each time it finds the queue empty and stops.
    /// </summary>
    public EmptyCallback EmptyCB
    {
        get { return m_emptyCB; }
        set { m_emptyCB = value; }
    }

    /// <summary>
    /// Runs through Invoke. With an empty queue it calls EmptyCB and returns without rescheduling,
    /// which stops the loop. A transition with no text queued before it starts from the digits.
    /// </summary>
    void ProcessFrame()
    {
        if (m_current == null)
        {
            if (m_queue.Count == 0)
            {
                if (m_emptyCB != null)
                    m_emptyCB();
                m_current = null;
                return;

            }
            m_current = m_queue.Dequeue();
            if (m_current.buffer.Count == 0)
                m_current.buffer.AddRange(mixed_buffer);
            // The first frame of every effect starts from its old text, which for seNone and plain
            // blinks is the text itself.
            for (int x = 0; x < m_nbDigits; x++)
            {
                mixed_buffer[x] = m_current.buffer[x];
                
            }
        }
        bool over = m_current.ProcessFrame();

        DrawBuffer();
        float new_interval = m_current.interval;
        // After the last frame, the next call comes after interval plus pause plus the next
        // effect's start_delay. With an empty queue that call runs EmptyCB and ends the loop.
        if (over)
        {
			Debug.Log("finished");
            Effect next = null;
            if (m_queue.Count > 0)
                next = m_queue.Peek();
            new_interval += m_current.pause;
            if (next != null)
                new_interval += next.start_delay;
			// FlushQueue acts when this effect ends, dropping everything queued after it.
			if(m_current.FlushQueue)
			{
				m_queue.Clear();
				m_current = null;
				RestoreStates();
			}
			else
				m_current = null;
			if(m_queue.Count == 0) 
				RestoreStates();
        }
        else
        {
            // Blinks tick at their own speed while they run. Their final delay uses interval plus
            // pause, and pause holds TimeOn modulo the blink speed.
            switch (m_current.e)
            {
                case BxSegmentEffect.seBlink:
                case BxSegmentEffect.seBlinkMask:
                    new_interval = m_slow_blink_speed;
                    break;
                case BxSegmentEffect.seBlinkFast:
                case BxSegmentEffect.seBlinkMaskFast:
                    new_interval = m_fast_blink_speed;
                    break;
                default:
                    break;
            }
            
        }
        // Turns milliseconds into seconds times Time.timeScale: 50 ms at scale 1 is 0.05 s.
        new_interval *= 0.001f * Time.timeScale;
        Invoke("ProcessFrame", new_interval);
    }

    /// <summary>
    /// Appends m_nbDigits entries to buffer or buffer_next. A text longer than the display keeps
    /// its first m_nbDigits characters in every alignment, and each character must have a table
    /// entry, since the dictionary indexer throws for any other.
    /// </summary>
    private void AddToBuffer(Effect e, string text, bool next)
    {
        switch (m_alignment)
        {
            case 0:
                if (text.Length >= m_nbDigits)
                {
                    for (int x = 0; x < m_nbDigits; x++)
                    {
                        if (next)
                            e.buffer_next.Add(m_ASCII[Convert.ToInt32(text[x])]);
                        else
                            e.buffer.Add(m_ASCII[Convert.ToInt32(text[x])]);
                    }
                }
                else
                {
                    for (int x = 0; x < text.Length; x++)
                    {
                        Debug.Log(Convert.ToInt32(text[x]));
                        if (next)
                            e.buffer_next.Add(m_ASCII[Convert.ToInt32(text[x])]);
                        else
                            e.buffer.Add(m_ASCII[Convert.ToInt32(text[x])]);
                    }
                    for (int x = 0; x < m_nbDigits - text.Length; x++)
                    {
                        if (next)
                            e.buffer_next.Add(m_ASCII[32]);
                        else
                            e.buffer.Add(m_ASCII[32]);
                    }
                }
                break;
            case 1:
                if (text.Length >= m_nbDigits)
                {
                    for (int x = 0; x < m_nbDigits; x++)
                    {
                        if (next)
                            e.buffer_next.Add(m_ASCII[Convert.ToInt32(text[x])]);
                        else
                            e.buffer.Add(m_ASCII[Convert.ToInt32(text[x])]);
                    }
                }
                else
                {
                    // Centring puts the odd space after the text: 8 digits and ABC give 2 spaces
                    // before and 3 after.
                    int spaces = m_nbDigits - text.Length;
                    int before = spaces / 2;
                    int after = spaces - before;
                    for (int x = 0; x < before; x++)
                    {
                        if (next)
                            e.buffer_next.Add(m_ASCII[32]);
                        else
                            e.buffer.Add(m_ASCII[32]);
                    }
                    for (int x = 0; x < text.Length; x++)
                    {
                        if (next)
                            e.buffer_next.Add(m_ASCII[Convert.ToInt32(text[x])]);
                        else
                            e.buffer.Add(m_ASCII[Convert.ToInt32(text[x])]);
                    }
                    if (next)
                    {
                        while (e.buffer_next.Count < m_nbDigits)
                        {
                            e.buffer_next.Add(m_ASCII[32]);
                        }
                    }
                    else
                    {
                        while (e.buffer.Count < m_nbDigits)
                        {
                            e.buffer.Add(m_ASCII[32]);
                        }
                    }
                }
                break;
            case 2:
                if (text.Length >= m_nbDigits)
                {
                    int spaces = text.Length - m_nbDigits;
                    for (int x = 0; x < m_nbDigits; x++)
                    {
                        if (next)
                            e.buffer_next.Add(m_ASCII[Convert.ToInt32(text[x])]);
                        else
                            e.buffer.Add(m_ASCII[Convert.ToInt32(text[x])]);
                    }
                }
                else
                {
                    if (text.Length < m_nbDigits)
                    {
                        for (int x = 0; x < m_nbDigits - text.Length; x++)
                        {
                            if (next)
                                e.buffer_next.Add(m_ASCII[32]);
                            else
                                e.buffer.Add(m_ASCII[32]);
                        }
                    }
                    for (int x = 0; x < text.Length; x++)
                    {
                        if (next)
                            e.buffer_next.Add(m_ASCII[Convert.ToInt32(text[x])]);
                        else
                            e.buffer.Add(m_ASCII[Convert.ToInt32(text[x])]);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// TimeOn is in milliseconds and StartDelay in update intervals. Transitions and masked blinks
    /// take their old text from m_prev, the last effect queued, even one that has already played or
    /// was dropped by StopPlay or a flush; seNone and plain blinks use only the new text.
    /// </summary>
    public void QueueText(string text, BxSegmentEffect effect, int TimeOn = 10, int StartDelay = 0, bool FlushQueue = false, string soundEffect = "")
    {
        int pause;
        switch (effect)
        {
            case BxSegmentEffect.seScrollUp:
            case BxSegmentEffect.seScrollUpOver:
            case BxSegmentEffect.seScrollDown:
            case BxSegmentEffect.seScrollDownOver:
                // pause is what TimeOn leaves after the effect's frames, never below 0. TimeOn
                // 1000 with a 20 ms interval leaves 1000 - 380 = 620 for a vertical scroll.
                pause = TimeOn - m_updateInterval * 19;
                if (pause < 0)
                    pause = 0;
                break;
            case BxSegmentEffect.seScrollIn:
            case BxSegmentEffect.seScrollOut:
                pause = TimeOn - m_updateInterval * (m_nbDigits / 2);
                if (pause < 0)
                    pause = 0;
                break;
            default:
                pause = TimeOn - m_updateInterval * m_nbDigits;
                if (pause < 0)
                    pause = 0;
                break;
            case BxSegmentEffect.seNone:
                pause = TimeOn;
                break;
        }

        Effect newEff = new Effect(this);
        newEff.e = effect;
        newEff.pause = pause;
        newEff.interval = m_updateInterval;
        newEff.text_string = text;
        newEff.start_delay = StartDelay * m_updateInterval;
        newEff.FlushQueue = FlushQueue;
        newEff.over = 1;

        switch (effect)
        {
            case BxSegmentEffect.seNone:
                AddToBuffer(newEff, text, false);
                break;
            case BxSegmentEffect.seScrollOut:
            case BxSegmentEffect.seScrollIn:
            // Transitions start from the previously queued text. Without one, ProcessFrame starts
            // them from the digits.
            if (m_prev != null)
            {
                AddToBuffer(newEff, m_prev.text_string, false);
            }
                AddToBuffer(newEff, text, true);
                newEff.over = 0;
                break;
            case BxSegmentEffect.seBlink:
                AddToBuffer(newEff, text, false);
                // A blink's TimeOn becomes a frame count and a leftover: 1000 ms at speed 300
                // gives over 3 and pause 100.
                newEff.over = TimeOn / m_slow_blink_speed;
                newEff.pause = TimeOn % m_slow_blink_speed;
                break;
            case BxSegmentEffect.seBlinkFast:
                AddToBuffer(newEff, text, false);
                newEff.over = TimeOn / m_fast_blink_speed;
                newEff.pause = TimeOn % m_fast_blink_speed;
                break;
            case BxSegmentEffect.seBlinkMask:
                if (m_prev != null)
                {
                    AddToBuffer(newEff, m_prev.text_string, false);
                }
                AddToBuffer(newEff, text, true);
                newEff.over = TimeOn / m_slow_blink_speed;
                newEff.pause = TimeOn % m_slow_blink_speed;
                break;
            case BxSegmentEffect.seBlinkMaskFast:
                if (m_prev != null)
                {
                    AddToBuffer(newEff, m_prev.text_string, false);
                }
                AddToBuffer(newEff, text, true);
                newEff.over = TimeOn / m_fast_blink_speed;
                newEff.pause = TimeOn % m_fast_blink_speed;
                break;
            default:
            if (m_prev != null)
            {
                AddToBuffer(newEff, m_prev.text_string, false);
            }
            AddToBuffer(newEff, text, true);
            break;
        }
        m_prev = newEff;
        m_queue.Enqueue(newEff);
        // Starts the loop only when no call is pending; a running loop picks the effect up when
        // the queue reaches it.
        if (!IsInvoking("ProcessFrame"))
            Invoke("ProcessFrame", StartDelay * m_updateInterval * 0.001f * Time.timeScale);

    }

    /// <summary>
    /// Cancels the loop without calling EmptyCB. m_prev is kept, so the next transition still
    /// starts from the last queued text.
    /// </summary>
    public void StopPlay()
    {
        m_queue.Clear();
        m_current = null;
        if (IsInvoking("ProcessFrame"))
            CancelInvoke("ProcessFrame");
        RestoreStates();
    }

    protected void RestoreStates()
    {
        foreach (BxDigit digit in DigitList)
        {
        }
    }

    /// <summary>
    /// Searches the whole scene by name and, unlike BxSTA.Find, adds the component by default; a
    /// missing object gives null.
    /// </summary>
    public static BxSegment Find(string name, bool create = true)
    {
        GameObject o = GameObject.Find(name);
        if (o == null) return null;
        BxSegment seg = o.GetComponent<BxSegment>();
        if (create == true && seg == null)
        {
            seg = o.AddComponent<BxSegment>();
        }
        return seg;
    }
}
