/*
 * Table-wide settings kept as public fields, with no methods. They cover a loading texture and
 * starting values for balls per game and the jackpot. They also hold four default high-score
 * initials with matching scores and a special-score title, initial, value and text. The rest are
 * the table's width and height and a FlipperLine float.
 */
using UnityEngine;

public class FP_Globals : MonoBehaviour {

    public Texture2D LoadingTexture;

    public int g_init_ball_per_game;
    public int g_init_initial_jackpot;
    public string g_init_high_scores_default_initial_1;
    public string g_init_high_scores_default_initial_2;
    public string g_init_high_scores_default_initial_3;
    public string g_init_high_scores_default_initial_4;
    public int g_init_high_scores_default_score_1;
    public int g_init_high_scores_default_score_2;
    public int g_init_high_scores_default_score_3;
    public int g_init_high_scores_default_score_4;
    public string g_init_special_score_title;
    public string g_init_special_score_initial;
    public int g_init_special_score_value;
    public string g_init_special_score_text;

    public float TableWidth;
    public float TableHeight;

    public float FlipperLine;
}
