/*
 * Shows a dancer grade badge on an avatar canvas and adds effects to it. Show loads the grade icon
 * into two images, then attaches effects from one of two sources: a server table row for grades
 * 2301 and up, or the built-in effectDic presets otherwise. Every Show first runs Initialize,
 * which removes the previous effect instances, the instanced fire material and any running tweens,
 * so repeated calls do not pile up objects. The light image's fill runs in a LeanTween loop
 * (UpdateEffect, RunEffect, UpdateFillAmount) that restarts itself until StopEffect cancels every
 * tween on this GameObject. OnDisable, and so Hide, also triggers StopEffect.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using UnityEngine.UI;

/// <summary>
/// Keeps at most one pair of spawned effect objects and one instanced material at a time. Show
/// replaces them, and OnDestroy releases the material.
/// </summary>
public class AvatarCanvasGrade : MonoBehaviour {
    /// <summary>
    /// Receives the same sprite as imgGradeLight, so the two images draw the same icon.
    /// </summary>
    public Image imgGrade;
    /// <summary>
    /// Overlay whose fillAmount the tween loop animates. Initialize turns it on, and
    /// SetDefaultEffects turns it off again for presets with glossy 0.
    /// </summary>
    public Image imgGradeLight;

    /// <summary>
    /// Prefab instantiated on the default path. Its root must carry a ParticleSystem, because
    /// SetDefaultEffects configures that component directly.
    /// </summary>
    public GameObject objDefaultEff1;
    /// <summary>
    /// Prefab instantiated on the default path. Its root must carry a MeshRenderer, whose material
    /// receives the fire colour.
    /// </summary>
    public GameObject objDefaultEff2;

    /// <summary>
    /// Live instance from the most recent Show. It stays null when a table row leaves eff_1 empty.
    /// </summary>
    GameObject objEffGrade1;
    GameObject objEffGrade2;
    /// <summary>
    /// Per-renderer copy obtained through MeshRenderer.material. Unity does not free such a copy on
    /// its own, so Initialize and OnDestroy destroy it explicitly.
    /// </summary>
    Material matFire;

    /// <summary>
    /// Grades below DEFAULT_DAN_GRADE return without any change, so a badge shown earlier stays
    /// visible until Hide is called.
    /// </summary>
    public void Show(int pGrade)
    {
        if (pGrade >= UIRankGradeMySelf.DEFAULT_DAN_GRADE)
        {
            // Must run before any new effect is spawned, because it destroys objEffGrade1 and
            // objEffGrade2 and those fields are about to be overwritten.
            Initialize();

            // The icon path is keyed by the grade number as text; for example grade 1703 looks up
            // the dancergrade icon named "1703".
            Sprite spriteGradeLight = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pGrade.ToString()));
            imgGradeLight.sprite = imgGrade.sprite = spriteGradeLight;

            // Only grades of 2301 and above consult the table. If the table has no row for such a
            // grade, ge is null and the built-in presets are used instead.
            GradeEffectParam ge = pGrade >= 2301 ? NetTable.GetGradeEffectParam(pGrade) : null;

            // When the default path is taken for a grade above the preset keys, SetDefaultEffects
            // falls back to entry 0. That entry turns everything off, so the badge shows just the
            // icon.
            if (ge == null)
            {
                objEffGrade1 = ResourceManager.InstantiateOriginPos(objDefaultEff1, transform);
                objEffGrade2 = ResourceManager.InstantiateOriginPos(objDefaultEff2, transform);

                // GetComponent reads only the root of each spawned prefab; components on its
                // children are not looked at.
                ParticleSystem particleSystem = objEffGrade1.GetComponent<ParticleSystem>();
                MeshRenderer meshRenderer = objEffGrade2.GetComponent<MeshRenderer>();

                SetDefaultEffects(pGrade, particleSystem, meshRenderer);
            }
            else
            {
                // Each table effect is optional. An empty eff_1 or eff_2 leaves the matching field
                // null, and the layer steps below skip it.
                objEffGrade1 = !string.IsNullOrEmpty(ge.eff_1) ? 
                    ResourceManager.InstantiateOriginPos(ResourceManager.LoadAvatarCanvasEffect(ge.eff_1), transform) : null;
                objEffGrade2 = !string.IsNullOrEmpty(ge.eff_2) ? 
                    ResourceManager.InstantiateOriginPos(ResourceManager.LoadAvatarCanvasEffect(ge.eff_2), transform) : null;

                // The table path always starts the fill loop, with every timing and fill value
                // taken from the row, so imgGradeLight stays active here.
                UpdateEffect(ge.fill_method, ge.fill_origin, ge.from_value, ge.to_value, ge.move_time, ge.wait_time);
            }

            // Spawned effects take this object's layer, so they render with the rest of the badge
            // rather than on the prefab's own layer.
            int uiLayer = gameObject.layer;

            if (objEffGrade1)
            {
                objEffGrade1.layer = uiLayer;
                // TransformChildEvent applies the lambda to the children it visits, so nested
                // parts of the effect also move to the layer.
                objEffGrade1.transform.TransformChildEvent(_ => _.gameObject.layer = uiLayer);
            }

            if (objEffGrade2)
            {
                objEffGrade2.layer = uiLayer;
                objEffGrade2.transform.TransformChildEvent(_ => _.gameObject.layer = uiLayer);
            }
        }
    }

    /// <summary>
    /// Resets the badge to a blank, visible state so Show can rebuild it from scratch.
    /// </summary>
    void Initialize()
    {
        // DestroyImmediate removes the old instances right away, before new ones are spawned under
        // the same transform in this frame.
        if (objEffGrade1) DestroyImmediate(objEffGrade1);
        if (objEffGrade2) DestroyImmediate(objEffGrade2);
        // matFire is only set when a preset had a fire colour. Destroying it here keeps the next
        // preset from tinting an old material copy.
        if (matFire) Destroy(matFire);

        // Cancels the previous fill loop. Otherwise the old loop would keep restarting alongside a
        // new one.
        StopEffect();

        // The light image may have been hidden by an earlier non-glossy preset, so it is turned
        // back on before the new effect is chosen.
        imgGradeLight.gameObject.SetActive(true);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Applies one preset from effectDic to the default particle system and mesh. Glossy decides
    /// the fill loop, star and startype set the particles, and fire sets the mesh.
    /// </summary>
    void SetDefaultEffects(int pGrade, ParticleSystem pParticle, MeshRenderer pMesh)
    {
        // Any grade missing from the dictionary (for example 1102 or 2301) uses key 0, which
        // disables every effect.
        AvatarGradeEffectReserved effect = effectDic.ContainsKey(pGrade) ? effectDic[pGrade] : effectDic[0];

        if (effect.glossy > 0)
        {
            // No arguments are passed, so the defaults apply: Radial90 fill from 0 to 1 over 0.2 s
            // each way, then a 3 s pause. One full cycle takes 0.2 + 0.2 + 3 = 3.4 s.
            UpdateEffect();
        }
        else
        {
            imgGradeLight.gameObject.SetActive(false);
        }

        if (effect.star > 0)
        {
            // ParticleSystem modules are structs that write through to the system, so setting
            // fields on this local copy changes the live particles.
            ParticleSystem.EmissionModule emission = pParticle.emission;
            emission.enabled = true;
            // star is used directly as particles per second. Preset 1703, for example, emits 15
            // per second.
            emission.rateOverTime = effect.star;

            ParticleSystem.VelocityOverLifetimeModule velocity = pParticle.velocityOverLifetime;

            // When startype is positive, particles get a constant upward drift of 0.2 units per
            // second in world space. Otherwise the velocity module is turned off and the prefab's
            // own motion applies.
            if (effect.startype > 0)
            {
                velocity.enabled = true;
                velocity.space = ParticleSystemSimulationSpace.World;
                velocity.x = 0;
                velocity.y = 0.2f;
                velocity.z = 0;
            }
            else
            {
                velocity.enabled = false;
            }

            pParticle.gameObject.SetActive(true);
        }
        else
        {
            pParticle.gameObject.SetActive(false);
        }

        // The colour is written even when the particle object was just deactivated. Presets
        // without starColor keep the class default grey.
        ParticleSystem.MainModule main = pParticle.main;
        main.startColor = effect.starColor;

        // Color.clear is all-zero RGBA. Because fire is compared against that exact value, a
        // preset could have zero alpha and still show the mesh as long as its RGB is not zero.
        if(effect.fire != Color.clear)
        {
            // Reading .material clones the shared material for this renderer. That clone is what
            // matFire holds and later destroys.
            matFire = pMesh.material;
            // Both colour properties are set so the tint takes effect whichever of the two names
            // the material's shader exposes.
            matFire.SetColor("_TintColor", effect.fire);
            matFire.SetColor("_Color", effect.fire);

            pMesh.gameObject.SetActive(true);
        }
        else
        {
            pMesh.gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        // Deactivating triggers OnDisable, which stops the fill loop. Only a later Show starts it
        // again.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The defaults give the built-in glossy sweep. The table path overrides every argument from
    /// its row.
    /// </summary>
    void UpdateEffect(int pFillMethod = 2, int pFillOrigin = 0, float pFromValue = 0, float pToValue = 1, float pMoveTime = 0.2f, float pWaitTime = 3)
    {
        // The int is cast straight to Image.FillMethod: 0 Horizontal, 1 Vertical, 2 Radial90, 3
        // Radial180, 4 Radial360. fillOrigin is read according to that method.
        imgGradeLight.fillMethod = (Image.FillMethod)(pFillMethod);
        imgGradeLight.fillOrigin = pFillOrigin;

        RunEffect(pFromValue, pToValue, pMoveTime, pWaitTime);
    }

    /// <summary>
    /// Runs one cycle: fill forward, reverse back, wait, then call itself. Every tween and delay is
    /// registered on gameObject, which is why a single LeanTween.cancel in StopEffect ends the loop
    /// at any stage.
    /// </summary>
    void RunEffect(float pFromValue, float pToValue, float pMoveTime, float pWaitTime)
    {
        // The forward sweep grows counter-clockwise. Flipping to clockwise before the reverse
        // sweep makes the fill shrink from the opposite edge, so the light seems to pass across
        // the icon.
        imgGradeLight.fillClockwise = false;

        LeanTween.value(gameObject, UpdateFillAmount, pFromValue, pToValue, pMoveTime).setOnComplete(() =>
        {
            imgGradeLight.fillClockwise = true;

            // The reverse tween runs from pToValue back to pFromValue over the same pMoveTime.
            // With the defaults, fillAmount goes 0 to 1 and then 1 to 0.
            LeanTween.value(gameObject, UpdateFillAmount, pToValue, pFromValue, pMoveTime).setOnComplete(() =>
            {
                // The pause uses pWaitTime seconds. With the defaults, the light sweeps once every
                // 3.4 s.
                LeanTween.delayedCall(gameObject, pWaitTime, () =>
                {
                    // Each cycle schedules the next through callbacks, not a direct loop, so no
                    // call stack builds up over time.
                    RunEffect(pFromValue, pToValue, pMoveTime, pWaitTime);
                });
            });
        });
    }

    /// <summary>
    /// Setter callback that LeanTween invokes on each tween step with the current value.
    /// </summary>
    void UpdateFillAmount(float pValue)
    {
        imgGradeLight.fillAmount = pValue;
    }

    public void StopEffect()
    {
        // Cancels every LeanTween action tied to this GameObject, including the pending
        // delayedCall, so no later cycle is scheduled.
        LeanTween.cancel(gameObject);
    }

    void OnDisable()
    {
        // Stops the loop whenever the badge or a parent is deactivated, so tweens do not keep
        // running on a hidden object.
        StopEffect();
    }

    void OnDestroy()
    {
        // Releases the instanced fire material if Initialize has not already replaced it.
        if (matFire) Destroy(matFire);
    }

    /// <summary>
    /// One preset row. glossy, star and startype act only when positive; fire acts only when it is
    /// not Color.clear.
    /// </summary>
    public class AvatarGradeEffectReserved
    {
        public int glossy;
        public int star;
        public int startype;
        public Color fire;
        /// <summary>
        /// Fallback grey, used for presets that do not set their own star colour.
        /// </summary>
        public Color starColor = new Color(0.63f, 0.63f, 0.63f);
    }
    /// <summary>
    /// Static and shared by every instance. Lookups depend on key 0 existing, because
    /// SetDefaultEffects uses it for any missing grade.
    /// </summary>
    public static Dictionary<int, AvatarGradeEffectReserved> effectDic;

    /// <summary>
    /// The static constructor fills the table once, before the first use of the class.
    /// </summary>
    static AvatarCanvasGrade()
    {
        // Grades 1401 and up turn on glossy, 1701 and up add falling particles, 1901 and up add
        // fire, and 2201 to 2209 also set their own star colour.
        effectDic = new Dictionary<int, AvatarGradeEffectReserved>
        {
            { 0, new AvatarGradeEffectReserved
                {
                    glossy = 0,             // 빛나는 효과
                    star = 0,               // 파티클 - 떨어지는 빛
                    startype = 0,           // 파티클 - 떨어지는 빛 방식
                    fire = Color.clear      // 파티클 - 불꽃 효과
                }
            },
            { 1101, new AvatarGradeEffectReserved
                {
                    glossy = 0,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1201, new AvatarGradeEffectReserved
                {
                    glossy = 0,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1202, new AvatarGradeEffectReserved
                {
                    glossy = 0,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1301, new AvatarGradeEffectReserved
                {
                    glossy = 0,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1302, new AvatarGradeEffectReserved
                {
                    glossy = 0,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1303, new AvatarGradeEffectReserved
                {
                    glossy = 0,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1401, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1402, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1403, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1404, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1501, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1502, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1503, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1504, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1601, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1602, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1603, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1604, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 0,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1701, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1702, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1703, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1704, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 1,
                    fire = Color.clear
                }
            },
            { 1705, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 1,
                    fire = Color.clear
                }
            },
            { 1801, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1802, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1803, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 0,
                    fire = Color.clear
                }
            },
            { 1804, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 1,
                    fire = Color.clear
                }
            },
            { 1805, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 1,
                    fire = Color.clear
                }
            },
            { 1901, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 0,
                    fire = new Color(0f, 0.52f, 0.06f)
                }
            },
            { 1902, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 0,
                    fire = new Color(0f, 0.52f, 0.06f)
                }
            },
            { 1903, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 0,
                    fire = new Color(0f, 0.52f, 0.06f)
                }
            },
            { 1904, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 1,
                    fire = new Color(0f, 0.52f, 0.06f)
                }
            },
            { 1905, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 1,
                    fire = new Color(0f, 0.52f, 0.06f)
                }
            },
            { 1906, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 1,
                    fire = new Color(0f, 0.52f, 0.06f)
                }
            },
            { 2001, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 0,
                    fire = new Color(0f, 0.5f, 1f)
                }
            },
            { 2002, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 0,
                    fire = new Color(0f, 0.5f, 1f)
                }
            },
            { 2003, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 0,
                    fire = new Color(0f, 0.5f, 1f)
                }
            },
            { 2004, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 1,
                    fire = new Color(0f, 0.5f, 1f)
                }
            },
            { 2005, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 1,
                    fire = new Color(0f, 0.5f, 1f)
                }
            },
            { 2006, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 1,
                    fire = new Color(0f, 0.5f, 1f)
                }
            },
            { 2101, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 0,
                    fire = new Color(0.96f, 0, 0)
                }
            },
            { 2102, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 0,
                    fire = new Color(0.96f, 0, 0)
                }
            },
            { 2103, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 0,
                    fire = new Color(0.96f, 0, 0)
                }
            },
            { 2104, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 1,
                    fire = new Color(0.96f, 0, 0)
                }
            },
            { 2105, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 1,
                    fire = new Color(0.96f, 0, 0)
                }
            },
            { 2106, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 1,
                    fire = new Color(0.96f, 0, 0)
                }
            },
            { 2201, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 8,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
            { 2202, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 12,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
            { 2203, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 15,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
            { 2204, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 18,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
            { 2205, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 20,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
            { 2206, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 23,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
            { 2207, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 25,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
            { 2208, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 28,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
            { 2209, new AvatarGradeEffectReserved
                {
                    glossy = 1,
                    star = 30,
                    startype = 1,
                    fire = new Color(0.7f, 0.61f, 0.12f, 0.8f),
                    starColor = new Color(0.94f, 0.2f, 0.37f, 0.92f)
                }
            },
        };
    }
}
