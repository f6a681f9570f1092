using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TankMerger
{
    /// <summary>
    /// Sliding switch whose handle moves by anchor fraction. Set from code through Setup; clicks
    /// are reported through OnClick.
    /// </summary>
    public class CasualToggle : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private RectTransform handle;
        [SerializeField]
        private Toggle toggle;
        /// <summary>
        /// Flips only the handle's side. The child visibility in MoveComplete still follows the
        /// real value.
        /// </summary>
        [SerializeField]
        private bool inverted;

        private float handleMoveDuration = 0.2f;

        private Coroutine inputCoroutine;

        public event UnityAction<bool> OnClick;

        private void Awake()
        {
            // always center the anchors so that stretching the toggle doesn't break the transform
            handle.anchorMin = new Vector2(0.5f, handle.anchorMin.y);
            handle.anchorMax = new Vector2(0.5f, handle.anchorMax.y);
        }

        public void Setup(bool value, Sprite a, string description)
        {
            Setup(value);

            text.text = description;
        }

        public void Setup(bool value)
        {
            // When the value changes while enabled, setting isOn raises onValueChanged, so OnClick
            // fires here as well.
            toggle.isOn = value;
            MoveToggle(value, false);
        }

        private void OnEnable()
        {
            // Adding in OnEnable and removing in OnDisable keeps exactly one listener attached
            // across re-enables.
            toggle.onValueChanged.AddListener(ClickHandler);
        }

        private void OnDisable()
        {
            toggle.onValueChanged.RemoveListener(ClickHandler);
        }

        // this can fire when the prefab sets toggle initial values during Awake()
        // because an internal coroutine inside Toggle awaits OnEnable to possibly fire the Setter event
        // This happens at the end of Awake, so when OnEnable is called at the Prefab instantiation by code, the OnToggleValueChanged event is invoked in the next frame
        private void ClickHandler(bool value)
        {
            // fire our event
            OnClick?.Invoke(value);
            // move toggle locally
            MoveToggle(value, true);
        }

        private void MoveToggle(bool value, bool useAnimation)
        {
            bool posValue = value;

            if (inverted)
            {
                posValue = !posValue;
            }

            // Handle anchor x is at 95% when on and 5% when off.
            float posX = posValue ? 0.95f : 0.05f;

            Sequence moveSequence = MoveSequence(posX).SetEase(Ease.InCubic).OnComplete(() => MoveComplete(value)).Play();
            Sequence scaleSequence = ScaleSequence();

            // if no animation is needed, instant complete the tween
            if (useAnimation == false)
            {
                // Completing with callbacks runs MoveComplete at once, so child visibility is
                // correct without waiting a frame.
                moveSequence.Complete(true);
                scaleSequence.Complete(true);
            }
            // or play it
            else
            {
                moveSequence.Play();
                scaleSequence.Play();
            }
        }

        // mostly for handling internal child visibility
        private void MoveComplete(bool value)
        {
            // The handle needs at least two children: child 0 is shown when on, child 1 when off.
            handle.GetChild(0).gameObject.SetActive(value);
            handle.GetChild(1).gameObject.SetActive(!value);
        }

        private Sequence MoveSequence(float endValue)
        {
            Sequence sequence = DOTween.Sequence();

            // animate to new value, do not auto-play the sequence
            sequence.Insert(0f, handle.DOAnchorMin(new Vector2(endValue, handle.anchorMin.y), handleMoveDuration, false));
            sequence.Insert(0f, handle.DOAnchorMax(new Vector2(endValue, handle.anchorMax.y), handleMoveDuration, false));

            // animate despite Time.Scale is 0
            sequence.SetUpdate(true);

            return sequence;
        }

        private Sequence ScaleSequence()
        {
            Sequence sequence = DOTween.Sequence();

            // classic squeeze
            sequence.Append(handle.DOScale(0.7f, handleMoveDuration * 0.15f));
            // With a 0.2 s move the scale goes 0.03 s down, holds for 0.14 s, then 0.03 s back.
            // This matches the move's length.
            sequence.Append(handle.DOScale(0.7f, handleMoveDuration * 0.7f));
            sequence.Append(handle.DOScale(1f, handleMoveDuration * 0.15f));

            // animate despite Time.Scale is 0
            sequence.SetUpdate(true);

            return sequence;
        }
    }
}
