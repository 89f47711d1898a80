/*
 * Lets the user pinch to zoom and drag to move this scroll view's drawing, shown through
 * zero-duration animations that keep their end state. Each touch event goes first to a
 * ScaleGestureDetector, which calls OnScale during a pinch. OnTouchEvent then follows one active
 * finger and, when no pinch is under way, adds its movement to the stored offset. Both panning and
 * pinching end in StartAnimations, which replays the latest translation together with the most
 * recent scale animation, so zoom and offset stay combined.
 */
using System;
using Android.Util;
using Android.Content;
using Android.Widget;
using Android.Views.Animations;
using Android.Views;

namespace MIROVIA.Droid.UI
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class ExtendedScrollView : ScrollView, ScaleGestureDetector.IOnScaleGestureListener
    {
        /// <summary>
        /// Means no finger is currently followed.
        /// </summary>
        private const int InvalidPointerId = -1;

        /// <summary>
        /// Every constructor must create the detector, because OnTouchEvent uses it
        /// unconditionally.
        /// </summary>
        protected ExtendedScrollView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            CreateScaleGestureDetector();
        }

        private ScaleGestureDetector _scaleDetector;

        /// <summary>
        /// Inverse zoom: the view is drawn at 1/_scale, clamped to 0.2–1.8, so it shows between
        /// about 0.56 and 5 times its size.
        /// </summary>
        private float _scale = 1.0f;
        private float _lastTouchX, _lastTouchY;
        private float _posX, _posY;
        private int _activePointerId = InvalidPointerId;

        private void CreateScaleGestureDetector()
        {
            _scaleDetector = new ScaleGestureDetector(Context, this);
        }

        public ExtendedScrollView(Context context) : base(context) { CreateScaleGestureDetector(); }
        public ExtendedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { CreateScaleGestureDetector(); }
        public ExtendedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { CreateScaleGestureDetector(); }
        public ExtendedScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { CreateScaleGestureDetector(); }


        /// <summary>
        /// Always returns true and never calls the base handler, so every gesture here is handled
        /// by this view instead of ScrollView's own scrolling.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            _scaleDetector.OnTouchEvent(e);

            int pointerIndex;

            float prevPosX = _posX;
            float prevPosY = _posY;

            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    _lastTouchX = e.GetX();
                    _lastTouchY = e.GetY();
                    // On Down the only pointer is at index 0, so its id becomes the one tracked
                    // through later moves.
                    _activePointerId = e.GetPointerId(0);
                    break;

                case MotionEventActions.Move:
                    pointerIndex = e.FindPointerIndex(_activePointerId);
                    float x = e.GetX(pointerIndex);
                    float y = e.GetY(pointerIndex);

                    // No panning during a pinch, but the last touch point still updates below, so
                    // the drag resumes without a jump.
                    if (!_scaleDetector.IsInProgress)
                    {
                        // E.g. last touch at x 100 and now 130 adds 30 to _posX, moving the
                        // drawing 30 px right.
                        float moveX = x - _lastTouchX;
                        float moveY = y - _lastTouchY;

                        _posX += moveX;
                        _posY += moveY;

                        StartAnimations(prevPosX, prevPosY, _scale);

                    }

                    _lastTouchX = x;
                    _lastTouchY = y;
                    break;

                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    _activePointerId = InvalidPointerId;
                    break;

                case MotionEventActions.PointerUp:
                    // The action packs the index of the lifting pointer into bits 8–15; masking
                    // with 0xff00 and shifting by 8 extracts it.
                    pointerIndex = ((int)e.Action & 0xff00) >> 8;
                    int pointerId = e.GetPointerId(pointerIndex);
                    if (pointerId == _activePointerId)
                    {
                        // When the followed finger lifts, another finger takes over, and its
                        // position resets the last touch so the next delta starts from it.
                        int newPointerIndex = pointerIndex == 0 ? 1 : 0;
                        _lastTouchX = e.GetX(newPointerIndex);
                        _lastTouchY = e.GetY(newPointerIndex);
                        _activePointerId = e.GetPointerId(newPointerIndex);
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Translates from the previous offset to the current one; the scale part reuses the cached
        /// animation once a pinch has created one, so a drag keeps the current zoom.
        /// </summary>
        private void StartAnimations(float lastPosX, float lastPosY, float prevScale)
        {
            var animationSet = new AnimationSet(true);
            animationSet.FillAfter = true;
            animationSet.Duration = 0;

            var translateAnimation = new TranslateAnimation(lastPosX, _posX, lastPosY, _posY);
            translateAnimation.Duration = 0;
            translateAnimation.FillAfter = true;

            animationSet.AddAnimation(translateAnimation);

            var scaleAnimation = _scaleAnimation ?? GenerateScaleAnimation(_scaleDetector, prevScale);

            animationSet.AddAnimation(scaleAnimation);

            StartAnimation(animationSet);
        }

        public bool OnScale(ScaleGestureDetector detector)
        {
            // Spreading fingers gives ScaleFactor above 1 and lowers _scale: from 1.0 with
            // ScaleFactor 1.1, _scale becomes 0.9 and the view grows from 1 to about 1.11 around
            // the pinch focus.
            var newScale = 1 - detector.ScaleFactor;
            var prevScale = _scale;
            _scale = _scale + newScale;

            GenerateScaleAnimation(detector, prevScale);

            // The offset is unchanged here, so the translation runs from the current position to
            // itself.
            StartAnimations(_posX, _posY, prevScale);

            return true;
        }

        private ScaleAnimation _scaleAnimation;
        /// <summary>
        /// Clamps _scale before building, then stores the animation in _scaleAnimation for
        /// StartAnimations to reuse.
        /// </summary>
        private ScaleAnimation GenerateScaleAnimation(ScaleGestureDetector detector, float prevScale)
        {
            if (_scale < 0.2f)
                _scale = 0.2f;
            if (_scale > 1.8f)
                _scale = 1.8f;

            _scaleAnimation = new ScaleAnimation((1 / prevScale), (1 / _scale),
                                                        (1 / prevScale), (1 / _scale),
                                                        detector.FocusX, detector.FocusY)
            {
                Duration = 0,
                FillAfter = true
            };

            return _scaleAnimation;
        }

        /// <summary>
        /// Returning true lets the detector keep reporting this pinch.
        /// </summary>
        public bool OnScaleBegin(ScaleGestureDetector detector)
        {
            return true;
        }

        public void OnScaleEnd(ScaleGestureDetector detector)
        {
        }
    }
}
