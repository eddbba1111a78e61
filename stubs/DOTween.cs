// Stand-in of DOTween (DG.Tweening): tweens that move their values over time, sequences of them,
// all moved each frame by the stand-in of the Unity engine (Scena.Frame).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum LogBehaviour
    {
        Verbose
    }

    public delegate void TweenCallback();

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public abstract class Tween
    {
        internal object bersaglio;
        internal float durata, trascorso;
        internal int giri = 1;
        internal TweenCallback finito;

        internal abstract void Porta(float tempo);

        public void Kill()
        {
            DOTween.attivi.Remove(this);
        }
    }

    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> inizia;
        Action<float> applica;

        internal Tweener(object bersaglio, float durata, Func<Action<float>> inizia)
        {
            this.bersaglio = bersaglio;
            this.durata = durata;
            this.inizia = inizia;
            DOTween.attivi.Add(this);
        }

        // il valore di partenza si prende al primo passo, come DOTween
        internal override void Porta(float tempo)
        {
            if (applica == null)
            {
                applica = inizia();
            }
            float f = durata <= 0f ? 1f : Math.Min(1f, tempo / durata);
            applica(1f - (1f - f) * (1f - f));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> parti = new List<KeyValuePair<float, Tween>>();
        float ultimoInizio;

        internal Sequence()
        {
            DOTween.attivi.Add(this);
        }

        public Sequence Append(Tween t)
        {
            return Metti(durata, t);
        }

        public Sequence Join(Tween t)
        {
            return Metti(ultimoInizio, t);
        }

        Sequence Metti(float inizio, Tween t)
        {
            DOTween.attivi.Remove(t);
            parti.Add(new KeyValuePair<float, Tween>(inizio, t));
            ultimoInizio = inizio;
            durata = Math.Max(durata, inizio + t.durata);
            return this;
        }

        internal override void Porta(float tempo)
        {
            foreach (var p in parti.Where(p => tempo >= p.Key))
            {
                p.Value.Porta(tempo - p.Key);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> attivi = new List<Tween>();

        class Avvio : IDOTweenInit
        {
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
            {
                return this;
            }
        }

        public static IDOTweenInit Init(bool? recyclable = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            // Init here ignores its three arguments and SetCapacity changes nothing, whereas
            // DOTween applies those settings and capacities.
            return new Avvio();
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Aggiorna(float dt)
        {
            foreach (Tween t in attivi.ToList().Where(attivi.Contains))
            {
                t.trascorso += dt;
                t.Porta(t.trascorso);
                if (t.trascorso >= t.durata && --t.giri != 0)
                {
                    t.trascorso = 0f;
                }
                else if (t.trascorso >= t.durata)
                {
                    attivi.Remove(t);
                    Scena.Protetto(() => t.finito?.Invoke());
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.finito = action;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.giri = loops;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static float L(float a, float b, float f)
        {
            return a + (b - a) * f;
        }

        static Vector3 L(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(L(a.x, b.x, f), L(a.y, b.y, f), L(a.z, b.z, f));
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, duration, () => { Vector3 da = t.position; return f => t.position = L(da, endValue, f); });
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () => { float da = t.position.x; return f => t.position.x = L(da, endValue, f); });
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () => { float da = t.position.y; return f => t.position.y = L(da, endValue, f); });
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () => { Vector3 da = t.localScale; return f => t.localScale = L(da, new Vector3(endValue, endValue, endValue), f); });
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () => { float da = t.localScale.y; return f => t.localScale.y = L(da, endValue, f); });
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, duration, () => { Vector3 da = t.eulerAngles; return f => t.eulerAngles = L(da, endValue, f); });
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
        {
            return new Tweener(t, duration, () => { Vector2 da = t.sizeDelta; return f => t.sizeDelta = new Vector2(L(da.x, endValue.x, f), L(da.y, endValue.y, f)); });
        }

        public static Tweener DOFade(this Image t, float endValue, float duration)
        {
            return new Tweener(t, duration, () => { float da = t.color.a; return f => t.color.a = L(da, endValue, f); });
        }

        public static int DOKill(this Transform t, bool complete = false)
        {
            // The complete flag is ignored in this stub, so killed tweens stay where they are;
            // DOTween with complete true first moves them to their end values and fires their
            // completion callbacks.
            return DOTween.attivi.RemoveAll(x => x.bersaglio == t);
        }
    }
}
