/*
 * Recolors the vertices of a UI Text with gradients taken from a DecoParam, and can keep a
 * decoration effect prefab moving across the text. Init stores the parameters, sets up the two
 * TextGradationMove drivers and spawns the effect through OnEnable. Update queries both drivers
 * each frame; when either reports a change it calls FontTextureChanged, so the Text rebuilds its
 * mesh and ModifyMesh runs again. ModifyMesh picks the current and next color bundle from
 * switching_move, colors each vertex by a position fraction shifted by base_Move, and stores the
 * mesh's horizontal extent in add_left_pos and add_right_pos. The EffectMove coroutine reads those
 * extents every frame to slide the effect between them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradation : BaseMeshEffect
{
    /// <summary>
    /// Integer values must match the number from DecoParam.GetGradation, which Init casts straight
    /// to this type. In ModifyMesh, x and y color along one axis, d1 and d2 along the two
    /// diagonals, s per character, p goes through ModifyVertices_PingPong, and None uses only the
    /// first color.
    /// </summary>
    public enum GradationPatternType
    {
        None    = 0  ,
        x       = 1  ,
        y       = 2  ,
        d1      = 3  ,
        d2      = 4  ,
        s       = 5  ,
        p       = 6  ,
    }

    /// <summary>
    /// Color bundles from DecoParam.GetColors. The colors in one bundle form the gradient, and
    /// ModifyMesh cross-fades between consecutive bundles. Init sets this to null when it gets no
    /// parameter, and the mesh then keeps its own colors.
    /// </summary>
    public List<List<Color>> listColorBundle;
    public Text   text;

    /// <summary>
    /// When true, EffectMove hides the effect while it moves vertically or leaves the MinPosY to
    /// MaxPosY band, and ModifyMesh keeps the full horizontal offsets instead of halving them. Init
    /// sets it only when an effect prefab exists.
    /// </summary>
    [HideInInspector]
    public bool isScrollCheck;

    /// <summary>
    /// True when there is no effect prefab to spawn: no parameter, or a prefab name that is empty
    /// or "0". OnEnable then skips instantiation.
    /// </summary>
    private bool isNotShow;

    /// <summary>
    /// Drives the gradient offset. Each pattern method adds m_Add_pos times the mesh width to every
    /// vertex position.
    /// </summary>
    public TextGradationMove base_Move;
    /// <summary>
    /// Drives bundle switching. CheckColorBundleIdx takes the floor of m_Add_pos as the bundle
    /// index and the rest as the blend toward the next bundle.
    /// </summary>
    public TextGradationMove switching_move;

    /// <summary>
    /// Divisor for the effect's captured lossy scale. Setting an equal value does nothing; any
    /// other value rescales the live effect at once.
    /// </summary>
    public float scale_correction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            if( m_scale_correction == value )
                return;

            m_scale_correction = value;
            SetEffectScale();
        }
    }

    GradationPatternType pattern_type;
    GameObject           effect_object;
    DecoParam            param_info;
    Canvas               canvasGetSigns;
    /// <summary>
    /// World scale of the effect right after it is spawned, before SetEffectScale changes its local
    /// scale, so that repeated rescaling always starts from the same base.
    /// </summary>
    Vector3              m_base_effect_lossy_scale;
    int                  m_bundle_color_idx;
    int                  m_bundle_color_next_idx;
    float                m_scale_correction;
    float                m_bundle_color_switching_per;
    /// <summary>
    /// World-space Y bounds for the visibility check. Null means no bound on that side, and Init
    /// clears both.
    /// </summary>
    float?               MaxPosY;
    float?               MinPosY;

    /// <summary>
    /// Local offsets from the text position to its left and right mesh edges. ModifyMesh writes
    /// them and EffectMove reads them every frame; only x is taken from the mesh.
    /// </summary>
    Vector3 add_left_pos;
    Vector3 add_right_pos;

    /// <summary>
    /// Consumed by the next OnEnable, which then calls SetInGameSize once on the new effect.
    /// </summary>
    bool isReSizeRequest;

    /// <summary>
    /// Reused across ModifyMesh calls so each rebuild does not allocate a new vertex list.
    /// </summary>
    List<UIVertex>       vertex_list = new List<UIVertex>();
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init( Deco pDeco , Canvas pCanvasGetSigns = null )
    {
        // A null Deco maps to an empty id, which the string overload turns into a null parameter,
        // and that clears the effect.
        Init( pDeco != null ? pDeco.n : string.Empty , pCanvasGetSigns );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init( string pDeco_id , Canvas pCanvasGetSigns = null )
    {
        DecoParam param = null;

        if( !string.IsNullOrEmpty( pDeco_id ) )
            param = GameLib.NetTable.GetDecoParam( pDeco_id );

        // Calls through this path count as UI effects, which turns on the scroll check when a
        // prefab exists.
        Init( param , true , pCanvasGetSigns );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init( DecoParam pParam , bool pIsUIEffect = false , Canvas pCanvasGetSigns = null )
    {
        canvasGetSigns = pCanvasGetSigns;

        param_info = pParam;

        // With a null parameter, colors and the effect are dropped, and the mesh is rebuilt once
        // so it falls back to its own colors.
        if( pParam == null )
        {
            listColorBundle = null;
            isNotShow       = true;

            pattern_type   = GradationPatternType.None;

            text.FontTextureChanged();

            // OnEnable destroys any existing effect and then returns early, because isNotShow is
            // set.
            OnEnable();
        }
        else
        {
            listColorBundle = pParam.GetColors;

            // Both offsets restart at zero, so a new parameter starts at the first bundle with an
            // unshifted gradient.
            base_Move.m_MoveSpeed    = pParam.gradation_speed;
            base_Move.m_Add_pos      = 0;

            switching_move.m_MoveSpeed = pParam.switching_speed;
            switching_move.m_Add_pos = 0;
            switching_move.m_waitTIme = pParam.switching_intact;

            pattern_type = (GradationPatternType)pParam.GetGradation;

            m_bundle_color_idx      = 
            m_bundle_color_next_idx =  0;

            m_bundle_color_switching_per = 0;

            // A static gradient is rebuilt here once so the new colors show.
            if( pattern_type == GradationPatternType.None || pParam.gradation_speed == 0 )
                text.FontTextureChanged();

            isNotShow   = string.IsNullOrEmpty( pParam.effect_prefab ) || pParam.effect_prefab.Equals( "0" );
            isScrollCheck      = isNotShow ? false : pIsUIEffect;
            MinPosY = MaxPosY = null;

            // Spawning waits while the object is inactive; Unity calls OnEnable when it becomes
            // active.
            if( gameObject.activeInHierarchy )
            {
                OnEnable();
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetViewPos( float? pMax , float? pMin )
    {
        MinPosY = pMin;
        MaxPosY = pMax;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetViewPos( float? pMinMax )
    {
        // Builds a band centered on zero: 300 gives -300 to 300. Null removes both bounds.
        MinPosY = pMinMax != null ? ( -pMinMax ) : null;
        MaxPosY = pMinMax;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReEnable()
    {
        // Recreates the effect and rebuilds the mesh, but only while the object is active in the
        // hierarchy.
        if( !gameObject.activeInHierarchy )
            return;

        OnEnable();

        text.FontTextureChanged();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ChangeEffectSize()
    {
        // Takes effect on the next OnEnable, for example through ReEnable.
        isReSizeRequest = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnEnable()
    {
        // The previous effect and its movement coroutine go first, so re-enabling does not leave
        // an older effect behind.
        if( effect_object != null )
        {
            StopAllCoroutines();

            DestroyImmediate( effect_object );
        }

        if( isNotShow || param_info == null )
            return;

        // The effect is a sibling under the same parent, so it does not inherit this object's
        // scale; SetEffectScale applies the text scale separately.
        effect_object = ResourceManager.Instantiate( ResourceManager.LoadDecoEffect( param_info.effect_prefab ) , transform.parent );

        if( effect_object == null )
            return;

        effect_object.transform.SetAsFirstSibling();

        effect_object.transform.localRotation = Quaternion.identity;

        if( isReSizeRequest )
        {
            isReSizeRequest = false;

            InGameEffectSize fx_size = effect_object.GetComponent<InGameEffectSize>();

            if( fx_size )
                fx_size.SetInGameSize();
        }

        // Captured before SetEffectScale, which divides this base by the correction.
        m_base_effect_lossy_scale = effect_object.transform.lossyScale;

        StartEffectCoutine( param_info.GetEffectPatternType );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartEffectCoutine( DecoParam.EffectPatternType pPattern )
    {
        // Starts at the text position; EffectMove then moves it every frame using add_left_pos and
        // add_right_pos.
        effect_object.transform.localPosition = transform.localPosition;

        SetEffectScale();

        StartCoroutine( EffectMove( pPattern ) );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void SetEffectScale()
    {
        if( effect_object == null )
            return;

        // Example: base lossy scale 1, correction 2 and text scale x of 1.5 give a local scale of
        // 1 / 2 * 1.5 * 2 = 1.5 on each axis.
        Vector3 scale = m_base_effect_lossy_scale / m_scale_correction;

        effect_object.transform.localScale = scale * ( text.rectTransform.localScale.x ) * 2;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator EffectMove( DecoParam.EffectPatternType pPattern )
    {
        // Waits one frame, then copies the parent's layer to the effect and to each child the
        // callback visits.
        yield return null;

        int layer = transform.parent.gameObject.layer;

        effect_object.layer = layer;

        Extension.TransformChildEvent( effect_object.transform , delegate ( Transform child ) {
        
            if( child != null )
                child.gameObject.layer = layer;
        });

        // A None pattern outside a scroll check never moves, so the coroutine ends once the
        // layers are set.
        if( !isScrollCheck && pPattern == DecoParam.EffectPatternType.None )
            yield break;

        Transform trans = effect_object.transform;

        // Even pattern values start at the left edge and move right; odd ones start at the right.
        // Only the PingPong patterns reverse at each end; the others jump back to the start.
        bool isForward = (int)pPattern % 2 == 0;
        bool isReverse = pPattern == DecoParam.EffectPatternType.PingPongLTR || pPattern == DecoParam.EffectPatternType.PingPongRTL;

        float moveTimer = 0;
        // Duration of one pass in seconds, fixed at 1.
        float movespeed = 1;
        float time      = 0;

        Vector3 start_pos;
        Vector3 forward_pos;
        Vector3 reverse_pos;

        float MyPrevPosY = trans.position.y;

        for(;;)
        {
            yield return null;

            if( isScrollCheck )
            {
                GameObject obj = effect_object.gameObject;
                Vector3 pvObjPos = trans.position;

                // The effect is visible only when its world Y moved less than 0.01 since the
                // previous frame and it lies inside the Y bounds.
                var isActive =
                     ( 0.01f > Mathf.Abs( pvObjPos.y - MyPrevPosY ) ) &&
                                 CheckEffectPositionY( trans );

                obj.SetActive( isActive );

                if( canvasGetSigns != null )
                {
                    // 看板とコマの前後判定
                    if( effect_object.activeSelf != canvasGetSigns.overrideSorting )
                        canvasGetSigns.overrideSorting = effect_object.activeSelf;
                }
            }

            MyPrevPosY = trans.position.y;

            // The edges are recomputed each frame from the text's current local position, so the
            // path follows text moves and mesh rebuilds.
            start_pos = transform.localPosition;
            forward_pos = start_pos + add_left_pos;
            reverse_pos = start_pos + add_right_pos;

            if( pPattern == DecoParam.EffectPatternType.None )
            {
                // 動きなし

                trans.localPosition = ( forward_pos  + reverse_pos ) * .5f;

                continue;
            }

            moveTimer += Time.deltaTime;

            time = moveTimer / movespeed;

            // Vector3.Lerp clamps time, so a frame that overshoots lands exactly on the end point.
            trans.localPosition = Vector3.Lerp( isForward ? forward_pos : reverse_pos , isForward ? reverse_pos : forward_pos , time );

            // Subtracting the duration keeps the overshoot: a timer of 1.02 continues at 0.02 on
            // the next pass.
            if( time >= 1 )
            {
                // 折り返す
                moveTimer -= movespeed;

                isForward = isReverse ? !isForward : isForward;
            }
        }
    }

    /// <summary>
    /// 計算で求めたエフェクトの位置(Y)が範囲外かを判定
    /// </summary>
    /// <returns>範囲外ならfalse</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool CheckEffectPositionY( Transform pEffectTran )
    {
        // A position exactly on a bound counts as outside.
        if( MinPosY != null && pEffectTran.position.y <= MinPosY.GetValueOrDefault() )
            return false;

        if( MaxPosY != null && pEffectTran.position.y >= MaxPosY.GetValueOrDefault() )
            return false;

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ModifyMesh(VertexHelper vh)
    {
        // The stream is a triangle list with six vertices per glyph quad, and ModifySingleText
        // relies on that layout.
        vh.GetUIVertexStream(vertex_list);

        // Bundle indices are refreshed before any coloring, because every pattern method reads
        // them.
        CheckColorBundleIdx();

        switch (pattern_type)
        {
            case GradationPatternType.None:
                if (listColorBundle != null && listColorBundle.Count > 0)
                {
                    for (int i = 0; i < vertex_list.Count; i++)
                    {
                        UIVertex vertex = vertex_list[i];
                        // A per of 0 picks the first color of the current bundle, cross-faded with
                        // the next bundle.
                        vertex.color = GetModifyVerticesColor(0);
                        vertex_list[i] = vertex;
                    }
                }

                break;

            case GradationPatternType.s:
                ModifySingleText(vertex_list);
                break;

            case GradationPatternType.x:
            case GradationPatternType.y:
                ModifyVertices(vertex_list, pattern_type);
                break;

            case GradationPatternType.p:
                ModifyVertices_PingPong(vertex_list);
                break;

            case GradationPatternType.d1:
            case GradationPatternType.d2:
                ModifyVertices_diagonal(vertex_list, pattern_type == GradationPatternType.d2);
                break;
            default:
                break;
        }

        if (vertex_list != null && vertex_list.Count > 0)
        {
            // Local X extent of the mesh, which EffectMove uses as the effect's travel range.
            add_left_pos.x = VertexMinX(vertex_list);
            add_right_pos.x = VertexMaxX(vertex_list);
        }
        else
        {
            // Both offsets are reset here.
            add_left_pos = Vector3.zero;
            add_right_pos = Vector3.zero;
        }

        // Outside the scroll check the travel range is halved: a mesh from -100 to 100 moves the
        // effect from -50 to 50.
        if ( !isScrollCheck )
        {
            add_left_pos.x /= 2;
            add_right_pos.x /= 2;
        }

        // The recolored list replaces the original geometry; vertex positions are unchanged.
        vh.Clear();

        vh.AddUIVertexTriangleStream(vertex_list);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void CheckColorBundleIdx()
    {
        if (listColorBundle == null || listColorBundle.Count <= 1)
            return;

        // Floor instead of truncation, with the sign fix below, keeps the index in range when
        // m_Add_pos is negative. Example with 3 bundles and m_Add_pos = -1.3: add = -2, -2 % 3 =
        // -2, corrected to 1. The next index is 2, the bundle above. The blend is
        // |-1.3 - -2| = 0.7.
        int add = Mathf.FloorToInt(switching_move.m_Add_pos);

        m_bundle_color_idx = add % listColorBundle.Count;

        if (m_bundle_color_idx < 0)
            m_bundle_color_idx += listColorBundle.Count;

        // The next bundle is always the one above, because the blend weight is measured upward
        // from the floored offset.
        m_bundle_color_next_idx = (m_bundle_color_idx + 1) % listColorBundle.Count;

        if (m_bundle_color_next_idx < 0)
        {
            m_bundle_color_next_idx += listColorBundle.Count;
        }

        m_bundle_color_switching_per = Mathf.Abs(switching_move.m_Add_pos - add);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    Color GetBundleColor(List<Color> listColor, float per)
    {
        // With a single color, both lerp ends are that color.
        int add = listColor.Count > 1 ? 1 : 0;

        // Segment start index, clamped so pos + 1 stays valid. The blend factor is per itself, not
        // the fraction within the segment: with 3 colors, per 0.75 gives pos 1 and Lerp(c1, c2,
        // 0.75), while per 1 gives pos 2, clamped to 1, which yields c2.
        int pos = add != 0 ? (int)(per * (listColor.Count - 1)) : 0;

        if ((pos != 0) && (pos >= (listColor.Count - 1)))
            pos = listColor.Count - 2;

        // Color32.Lerp clamps per to 0..1 and works on 8-bit channels, so the result is quantized
        // before it converts back to Color.
        return Color32.Lerp(listColor[pos], listColor[pos + add], per);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    Color GetModifyVerticesColor(float per)
    {
        // Needs a non-empty listColorBundle; every caller checks this first. With one bundle there
        // is no switching blend.
        if (listColorBundle.Count <= 1)
            return GetBundleColor(listColorBundle[0], per);

        return Color32.Lerp(
            GetBundleColor(listColorBundle[m_bundle_color_idx] , per),
            GetBundleColor(listColorBundle[m_bundle_color_next_idx] , per),
            m_bundle_color_switching_per
            );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyVertices(List<UIVertex> vertexList, GradationPatternType type)
    {
        int count = vertexList.Count;

        if (count == 0 || listColorBundle == null || listColorBundle.Count == 0)
            return;

        float minX = 0;
        float maxX = 0;

        // For the y pattern, minX and maxX hold the Y bounds.
        if( type == GradationPatternType.x )
        {
            minX = VertexMinX( vertexList );
            maxX = VertexMaxX( vertexList );
        }
        else if( type == GradationPatternType.y )
        {
            minX = VertexMinY( vertexList );
            maxX = VertexMaxY( vertexList );
        }

        float width = maxX - minX;

        for (int i = 0; i < count; i++)
        {
            UIVertex vertex = vertexList[i];

            float pos = type == GradationPatternType.x ? vertex.position.x : vertex.position.y;

            // The offset shifts by m_Add_pos widths before wrapping. With width 100 and m_Add_pos
            // 0.25, a vertex at 50 gets 75, giving 0.75, and one at the right edge gets 125 % 100
            // = 25, giving 0.25.
            float add_pos = (pos - minX) + base_Move.m_Add_pos * width;

            float per = (add_pos % width);

            // A zero remainder from a positive offset stands for a whole width, so it maps to 1 or
            // more instead of wrapping to 0; otherwise the right edge at m_Add_pos 0 would match
            // the left. Abs mirrors the negative remainders that negative offsets produce.
            float rev_per = Mathf.Abs((per == 0 && add_pos > 0 ? add_pos : per) / width);

            vertex.color = GetModifyVerticesColor(rev_per);

            vertexList[i] = vertex;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyVertices_PingPong(List<UIVertex> vertexList)
    {
        int count = vertexList.Count;

        if (count == 0 || listColorBundle == null || listColorBundle.Count == 0)
            return;

        float minX = VertexMinX(vertexList);
        float maxX = VertexMaxX(vertexList);

        float width = maxX - minX;

        for (int i = 0; i < count; i++)
        {
            UIVertex vertex = vertexList[i];

            // Same horizontal mapping as the x case of ModifyVertices.
            float add_pos = (vertex.position.x - minX) + base_Move.m_Add_pos * width;

            float per = (add_pos % width);

            float rev_per = Mathf.Abs((per == 0 && add_pos > 0 ? add_pos : per) / width);

            vertex.color = GetModifyVerticesColor(rev_per);

            vertexList[i] = vertex;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyVertices_diagonal(List<UIVertex> vertexList, bool isRevers)
    {
        int count = vertexList.Count;

        if (count == 0 || listColorBundle == null || listColorBundle.Count == 0)
            return;

        float minX = VertexMinX(vertexList);
        float minY = VertexMinY(vertexList);

        float maxX = VertexMaxX(vertexList);
        float maxY = VertexMaxY(vertexList);

        float height = maxY - minY;
        float width = maxX - minX;

        for (int i = 0; i < count; i++)
        {
            UIVertex vertex = vertexList[i];

            // d2 measures from the right edge, which mirrors the diagonal.
            float add_pos_x = ( isRevers ? maxX - vertex.position.x : vertex.position.x - minX ) + base_Move.m_Add_pos * width;

            var   per_x     = (add_pos_x % width);

            per_x = per_x == 0 && add_pos_x > 0 ? add_pos_x : per_x;


            float add_pos_y = (vertex.position.y - minY) + base_Move.m_Add_pos * height;

            var   per_y     = (add_pos_y % height);

            per_y = per_y == 0 && add_pos_y > 0 ? add_pos_y : per_y;


            // Averages the X and Y fractions, without Abs. At offset 0, the bottom-left vertex
            // gives 0, the top-right gives (1 + 1) / 2 = 1, and the center gives 0.5.
            float rev_per = (per_x / width + per_y / height) * 0.5f;

            vertex.color = GetModifyVerticesColor(rev_per);

            vertexList[i] = vertex;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ModifySingleText(List<UIVertex> vertexList)
    {
        int count = vertexList.Count;

        if (count == 0 || listColorBundle == null || listColorBundle.Count == 0)
            return;

        float chara_count = text.text.Length;

        // Two color lookups per quad while bundles cross-fade, one otherwise.
        int pitch = listColorBundle.Count == 1 ? 1 : 2;
        
        float minX = VertexMinX(vertexList);
        float maxX = VertexMaxX(vertexList);

        float width = maxX - minX;

        // Fraction of the width per character. The while loop below counts the steps needed to
        // reach rev_per: with 4 characters and rev_per 0.3 it stops after 2 steps.
        float chara_median = 1.0f / chara_count;

        // There is no increment here; the inner loop advances i by one quad.
        for (int i = 0; i < count; )
        {
            // Only the quad's first vertex decides the color, so each character gets one flat
            // color.
            UIVertex vertex = vertexList[i];

            float add_pos = (vertex.position.x - minX) + base_Move.m_Add_pos * width;

            float per = (add_pos % width);

            float rev_per = Mathf.Abs((per == 0 && add_pos > 0 ? add_pos : per) / width);

            Color[] color = new Color[pitch];

            for (int p = 0; p < pitch; p++)
            {
                List<Color> color_bundle = listColorBundle[p == 0 ? m_bundle_color_idx : m_bundle_color_next_idx];

                float add_chara = 0;
                int   chara_count_num = 0;

                while (add_chara < rev_per)
                {
                    add_chara += chara_median;

                    chara_count_num++;
                }

                // The count wraps over the bundle, so colors repeat along the text: with 3 colors,
                // counts 0, 1, 2, 3 pick colors 0, 1, 2, 0.
                color[p] = color_bundle[chara_count_num % color_bundle.Count];
            }

            for (int j = i; i < j + 6; i++) // vertexの入ってる場所は1文字6個
            {
                vertex = vertexList[i];

                vertex.color = pitch != 1 ? Color.Lerp(color[0], color[1], m_bundle_color_switching_per) : color[0];

                vertexList[i] = vertex;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update()
    {
        // Both drivers are queried before the results are combined, so the second call is never
        // short-circuited.
        bool updateFunc = base_Move.GetUpdateFunc(pattern_type);
        bool moveFunc = switching_move.BreakUpdate();

        // Either change triggers a mesh rebuild, which runs ModifyMesh again.
        if ((updateFunc || moveFunc) && text != null)
        {
            text.FontTextureChanged();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnDisable()
    {
        // Only the coroutine stops; the effect object stays until the next OnEnable destroys it.
        StopAllCoroutines();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    float VertexMinX(List<UIVertex> uivertexList)
    {
        if (uivertexList == null)
            return 0;

        // An empty list returns float.MaxValue; ModifyMesh and the pattern methods call these only
        // after checking that vertices exist.
        float minX = float.MaxValue;

        for (int i = 0; i < uivertexList.Count; i++)
        {
            float x = uivertexList[i].position.x;

            if (minX > x)
                minX = x;
        }

        return minX;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    float VertexMaxX(List<UIVertex> uivertexList)
    {
        if (uivertexList == null)
            return 0;

        // An empty list returns float.MinValue.
        float maxX = float.MinValue;

        for (int i = 0; i < uivertexList.Count; i++)
        {
            float x = uivertexList[i].position.x;

            if (maxX < x)
                maxX = x;
        }

        return maxX;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    float VertexMinY(List<UIVertex> uivertexList)
    {
        if (uivertexList == null)
            return 0;

        float minY = float.MaxValue;

        for (int i = 0; i < uivertexList.Count; i++)
        {
            float y = uivertexList[i].position.y;

            if (minY > y)
                minY = y;
        }

        return minY;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    float VertexMaxY(List<UIVertex> uivertexList)
    {
        if (uivertexList == null)
            return 0;

        float maxY = float.MinValue;

        for (int i = 0; i < uivertexList.Count; i++)
        {
            float y = uivertexList[i].position.y;

            if (maxY < y)
                maxY = y;
        }

        return maxY;
    }
}
