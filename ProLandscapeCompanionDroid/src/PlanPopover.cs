/*
 * Shows a dialog-based popover beside a tapped view, with an arrow image pointing at it, and
 * resets a plan fragment's window when dismissed. showPopoverFromRectInViewGroup captures the
 * container's translation and scale and measures the sender on screen. AvailablePositions then
 * computes four free regions around the sender, and BestPosition picks one and sets _arrow.
 * ShowPopoverOnPosition maps the sender through the container transform, positions the window and
 * rebuilds the arrow and content layout before Show. Subclasses must set a content view holding
 * the arrow, content and main relative layout ids before showing, and may adjust the content
 * through AddContentView.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    public abstract class PlanPopover : Dialog
    {
        /// <summary>
        /// The order matches the list AvailablePositions returns, so (int)arrow indexes the region
        /// the popover goes into: Down 0 uses the area above the sender, Left 1 the area to its
        /// right, Up 2 the area below and Right 3 the area to its left; Better asks BestPosition to
        /// choose.
        /// </summary>
        public enum Arrow
        {
            Down,
            Left,
            Up,
            Right,
            Better,
        }

        /// <summary>
        /// Optional; every callback is guarded by a null check, so the popover works without a
        /// listener.
        /// </summary>
        public IPlanPopoverListener listener { get; set; }

        /// <summary>
        /// Container passed to the last show call; it and its parents supply the bounds the popover
        /// is clamped to.
        /// </summary>
        private ViewGroup superView;
        /// <summary>
        /// View the popover is currently shown for; a show call for the same view does nothing
        /// until Dismiss clears this.
        /// </summary>
        private View viewSender;

        /// <summary>
        /// Requested arrow direction; Better lets BestPosition take the first region large enough.
        /// </summary>
        public Arrow arrow { get; set; }
        /// <summary>
        /// Direction ShowPopoverOnPosition actually lays out, set by BestPosition; if no region
        /// fits, it keeps its earlier value.
        /// </summary>
        private Arrow _arrow { get; set; }

        /// <summary>
        /// Only the width and height are used, for the window size and the fit test; the
        /// constructor defaults them to 100 by 100.
        /// </summary>
        public Rect PopoverSize { get; set; }

        private PlanViewFragment _pvf;

        /// <summary>
        /// Container translation captured at show time, truncated to int, and subtracted from
        /// screen coordinates before scaling.
        /// </summary>
        private int TranslationX;
        private int TranslationY;

        /// <summary>
        /// Container scale captured at show time; the coordinate mapping runs only when both
        /// factors differ from 1.
        /// </summary>
        private float ScaleX;
        private float ScaleY;

        private Context _context = null;

        /// <summary>
        /// The base call applies the popover dialog style from resources.
        /// </summary>
        public PlanPopover(Context context, PlanViewFragment pvf) : base(context, com.companyname.prolandscapecontractor.Resource.Style.PopoverDialog)
        {
            PopoverSize = new Rect(0, 0, 100, 100);
            _pvf = pvf; _context = context;
        }

        /// <summary>
        /// Combines the view's screen location with its current size into a Rect in screen pixels.
        /// </summary>
        private Rect GetLocationOnScreen(View v)
        {
            int[] location = new int[2];
            v.GetLocationOnScreen(location);

            return new Rect(location[0], location[1], location[0] + v.Width, location[1] + v.Height);

        }

        /// <summary>
        /// Returns four regions in the order Up, Right, Down, Left, each bounded by the container's
        /// width and height, with the sender edge shifted by the hidden offset. Example:
        /// superView.Top 0 and a container at screen top 100 give an offset of -100, so a sender at
        /// screen top 300 leaves an Up region 200 high. The Up, Right and Left edges are clamped at
        /// 0; the Down top edge is not.
        /// </summary>
        private List<Rect> AvailablePositions(Rect senderPosition)
        {
            // The container measured is the grandparent of superView when there is one, otherwise
            // superView itself.
            Rect containerPosition;
            
            // Get hidden height
            if (superView.Parent.Parent != null)
                containerPosition = GetLocationOnScreen(superView.Parent.Parent as View);
            else
                containerPosition = GetLocationOnScreen(superView);
            
            // superView.Top and Left are relative to its parent, while containerPosition is in
            // screen pixels; the difference moves sender screen coordinates into container space.
            int hiddenVerticalHeight = superView.Top - containerPosition.Top;
            int hiddenHorizontalWidth = superView.Left - containerPosition.Left;


            List<Rect> positions = new List<Rect>();

            // Up
            Rect availablePoint = new Rect(0, 0, containerPosition.Width(), (senderPosition.Top + hiddenVerticalHeight) >= 0 ? (senderPosition.Top + hiddenVerticalHeight) : 0);
            positions.Add(availablePoint);
            // Right
            availablePoint = new Rect((senderPosition.Right + hiddenHorizontalWidth) >= 0 ? (senderPosition.Right + hiddenHorizontalWidth) : 0, 0, containerPosition.Width(), containerPosition.Height());
            positions.Add(availablePoint);
            // Down
            availablePoint = new Rect(0, senderPosition.Bottom + hiddenVerticalHeight, containerPosition.Width(), containerPosition.Height());
            positions.Add(availablePoint);
            // Left
            availablePoint = new Rect(0, 0, (senderPosition.Left + hiddenHorizontalWidth) >= 0 ? (senderPosition.Left + hiddenHorizontalWidth) : 0, containerPosition.Height());
            positions.Add(availablePoint);

            return positions;
        }

        /// <summary>
        /// With a fixed arrow, the matching region is taken without checking its size. With Better,
        /// regions are tried by index and the first whose width and height both reach PopoverSize
        /// wins, so above beats right, right beats below and below beats left; if none fit, the
        /// result is null.
        /// </summary>
        private Rect BestPosition(List<Rect> positions)
        {
            Rect bestPosition = null;
            if (arrow != Arrow.Better)
            {
                bestPosition = positions[(int)arrow];
                _arrow = arrow;
            }
            else
            {
                for (int i = 0; i < 4 && bestPosition == null; i++)
                {
                    Rect position = positions[i];
                    if (position.Width() >= PopoverSize.Width() && position.Height() >= PopoverSize.Height())
                    {
                        bestPosition = position;
                        _arrow = (Arrow)i;
                    }
                }
            }

            return bestPosition;
        }

        private void ShowPopoverOnPosition(Rect rect, Rect senderPosition)
        {
            // Update sender position
            Rect containerPosition = GetLocationOnScreen(superView.Parent as View);
            // Maps the sender rect through the container transform. Translation is removed,
            // negative edges are cut off by shrinking the size, and then the offset from the
            // container origin and the size are scaled. Example: ScaleX 2, container left 100 and
            // sender left 150 give 200, a width of 40 becomes 80, and Right becomes 280.
            if (ScaleX != 1 && ScaleY != 1)
            {
                Rect sizePosition = GetLocationOnScreen(superView);
                sizePosition.Left -= TranslationX;
                sizePosition.Top -= TranslationY;

                int width = senderPosition.Width();
                int height = senderPosition.Height();

                senderPosition.Top = senderPosition.Top - TranslationY;
                senderPosition.Left = senderPosition.Left - TranslationX;

                if (senderPosition.Left < 0)
                {
                    width += senderPosition.Left;
                    senderPosition.Left = 0;
                }
                if (senderPosition.Top < 0)
                {
                    height += senderPosition.Top;
                    senderPosition.Top = 0;
                }

                senderPosition.Top = ((int)((senderPosition.Top - sizePosition.Top) * ScaleY) + sizePosition.Top);
                senderPosition.Left = ((int)((senderPosition.Left - sizePosition.Left) * ScaleX) + sizePosition.Left);

                width = (int)(width * ScaleX);
                height = (int)(height * ScaleY);

                senderPosition.Right = senderPosition.Left + width;

                senderPosition.Bottom = senderPosition.Top + height;
            }

            // Get the content view and arrow
            ImageView arrow = (ImageView)FindViewById(com.companyname.prolandscapecontractor.Resource.Id.iv_arrow);
            LinearLayout linearLayout = (LinearLayout)FindViewById(com.companyname.prolandscapecontractor.Resource.Id.content_view);
            RelativeLayout mainRelativeLayout = (RelativeLayout)FindViewById(com.companyname.prolandscapecontractor.Resource.Id.main_relative_layout);


            // Remove views from dialog before add them to PopoverHolder
            mainRelativeLayout.RemoveView(arrow);
            // Both views are detached so they can be re-added with fresh layout params, because
            // Android refuses to add a view that still has a parent.
            mainRelativeLayout.RemoveView(linearLayout);

            // Content view params
            RelativeLayout.LayoutParams contentParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // Arrow params
            RelativeLayout.LayoutParams arrowParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            WindowManagerLayoutParams wmlp = Window.Attributes;
            wmlp.Width = PopoverSize.Width();
            wmlp.Height = PopoverSize.Height();
            // Left|Top gravity makes X and Y absolute offsets from the top-left corner instead of
            // from the centre.
            wmlp.Gravity = GravityFlags.Left | GravityFlags.Top;

            // Clips the sender's bottom and right edges to the container, so a partly hidden
            // sender is measured by its visible part.
            if (senderPosition.Top + senderPosition.Height() > (containerPosition.Height() + containerPosition.Top))
                senderPosition.Bottom -= (senderPosition.Top + senderPosition.Height()) - containerPosition.Height() - containerPosition.Top;
            if (senderPosition.Left + senderPosition.Width() > (containerPosition.Width() + containerPosition.Left))
                senderPosition.Right -= (senderPosition.Left + senderPosition.Width()) - containerPosition.Width() - containerPosition.Left;

            switch (_arrow)
            {
                // The popover sits above the sender, centred horizontally. If it would cross the
                // container's left or right edge, it is pinned to that edge, and the margins on
                // the full-width arrow keep the arrow over the sender. Example: a sender from 10
                // to 50, a popover 300 wide and a container left of 0 give X = 30 - 150 = -120, so
                // X becomes 0, with left margin 10 and right margin 250.
                case Arrow.Down:
                    wmlp.X = senderPosition.Left + senderPosition.Width() / 2 - PopoverSize.Width() / 2;
                    wmlp.Y = senderPosition.Top - PopoverSize.Height();

                    arrow.SetImageResource(com.companyname.prolandscapecontractor.Resource.Drawable.arrow_bottom);
                    arrowParams.AddRule(LayoutRules.AlignParentLeft);
                    arrowParams.AddRule(LayoutRules.AlignParentRight);
                    arrowParams.AddRule(LayoutRules.AlignParentBottom);

                    if (wmlp.X < containerPosition.Left)
                    {
                        wmlp.X = containerPosition.Left;
                        arrowParams.LeftMargin = senderPosition.Left - containerPosition.Left;
                        arrowParams.RightMargin = wmlp.Width - senderPosition.Right + containerPosition.Left;
                    }
                    else if (wmlp.X + wmlp.Width > containerPosition.Width() + containerPosition.Left)
                    {
                        wmlp.X = containerPosition.Width() + containerPosition.Left - wmlp.Width;
                        arrowParams.LeftMargin = senderPosition.Left - wmlp.X;
                        arrowParams.RightMargin = wmlp.X + wmlp.Width - senderPosition.Right;
                    }
                    // Keeps the content on the far side of the arrow from the sender; each case
                    // uses the matching rule.
                    contentParams.AddRule(LayoutRules.Above, arrow.Id);
                    break;
                // The popover sits to the right of the sender, centred vertically, and is pinned
                // to the container's top or bottom like the horizontal case; the top margin is
                // floored at 0 when the sender starts above the container.
                case Arrow.Left:
                    wmlp.X = senderPosition.Left + senderPosition.Width();
                    wmlp.Y = senderPosition.Top + senderPosition.Height() / 2 - PopoverSize.Height() / 2;

                    arrow.SetImageResource(com.companyname.prolandscapecontractor.Resource.Drawable.arrow_left);
                    arrowParams.AddRule(LayoutRules.AlignParentLeft);
                    arrowParams.AddRule(LayoutRules.AlignParentBottom);
                    arrowParams.AddRule(LayoutRules.AlignParentTop);

                    if (wmlp.Y < containerPosition.Top)
                    {
                        wmlp.Y = containerPosition.Top;
                        arrowParams.TopMargin = senderPosition.Top - containerPosition.Top;
                        if (arrowParams.TopMargin < 0)
                        {
                            arrowParams.TopMargin = 0;
                        }
                        arrowParams.BottomMargin = wmlp.Height - senderPosition.Bottom + containerPosition.Top;
                    }
                    else if (wmlp.Y + wmlp.Height > containerPosition.Height() + containerPosition.Top)
                    {
                        wmlp.Y = containerPosition.Height() + containerPosition.Top - wmlp.Height;
                        arrowParams.TopMargin = senderPosition.Top - wmlp.Y;
                        arrowParams.BottomMargin = wmlp.Y + wmlp.Height - senderPosition.Bottom;
                    }
                    contentParams.AddRule(LayoutRules.RightOf, arrow.Id);
                    break;
                // The popover sits to the left of the sender, centred vertically.
                case Arrow.Right:
                    wmlp.X = senderPosition.Left - PopoverSize.Width();
                    wmlp.Y = senderPosition.Top + senderPosition.Height() / 2 - PopoverSize.Height() / 2;

                    arrow.SetImageResource(com.companyname.prolandscapecontractor.Resource.Drawable.arrow_right);
                    arrowParams.AddRule(LayoutRules.AlignParentTop);
                    arrowParams.AddRule(LayoutRules.AlignParentRight);
                    arrowParams.AddRule(LayoutRules.AlignParentBottom);


                    if (wmlp.Y < containerPosition.Top)
                    {
                        wmlp.Y = containerPosition.Top;
                        arrowParams.TopMargin = senderPosition.Top - containerPosition.Top;
                        if (arrowParams.TopMargin < 0)
                        {
                            arrowParams.TopMargin = 0;
                        }
                        arrowParams.BottomMargin = wmlp.Height - senderPosition.Bottom + containerPosition.Top;
                    }
                    else if (wmlp.Y + wmlp.Height > containerPosition.Height() + containerPosition.Top)
                    {
                        // When the popover would pass the container bottom, only the top margin is
                        // set, to twice the overflow, and Y keeps its centred value.
                        arrowParams.TopMargin = ((wmlp.Y + wmlp.Height - containerPosition.Height() - containerPosition.Top) * 2);
                    }

                    contentParams.AddRule(LayoutRules.LeftOf, arrow.Id);
                    break;
                // The popover sits below the sender, centred horizontally; when pinned left, a
                // sender starting left of the window is treated as starting at the window's left
                // edge.
                case Arrow.Up:
                    wmlp.X = senderPosition.Left + senderPosition.Width() / 2 - PopoverSize.Width() / 2;
                    wmlp.Y = senderPosition.Top + senderPosition.Height();

                    arrow.SetImageResource(com.companyname.prolandscapecontractor.Resource.Drawable.arrow_up);
                    arrowParams.AddRule(LayoutRules.AlignParentLeft);
                    arrowParams.AddRule(LayoutRules.AlignParentRight);
                    arrowParams.AddRule(LayoutRules.AlignParentTop);

                    if (wmlp.X < containerPosition.Left)
                    {
                        wmlp.X = containerPosition.Left;
                        arrowParams.LeftMargin = senderPosition.Left < wmlp.X ? 0 : senderPosition.Left - wmlp.X;
                        arrowParams.RightMargin = wmlp.X + wmlp.Width - (senderPosition.Right < wmlp.X ? wmlp.X : senderPosition.Right);
                    }
                    else if (wmlp.X + wmlp.Width > containerPosition.Width() + containerPosition.Left)
                    {
                        wmlp.X = containerPosition.Width() + containerPosition.Left - wmlp.Width;
                        arrowParams.LeftMargin = senderPosition.Left - wmlp.X;
                        arrowParams.RightMargin = wmlp.X + wmlp.Width - senderPosition.Right;
                    }

                    contentParams.AddRule(LayoutRules.Below, arrow.Id);
                    break;
            }

            // Add view to holder
            AddContentView(linearLayout);
            // AddContentView has run while the content is detached, and both views are now
            // re-added with the params built above.
            mainRelativeLayout.AddView(linearLayout, contentParams);
            mainRelativeLayout.AddView(arrow, arrowParams);
        }

        /// <summary>
        /// Overide this to modify the content layout after load the popover content
        /// </summary>
        public virtual void AddContentView(LinearLayout linearLayout)
        {
        }

        /// <summary>
        /// Presents the popover from a rect in a container
        /// </summary>
        public void showPopoverFromRectInViewGroup(ViewGroup container, View viewSender)
        {
            // Translation and scale are read on every call, even for the same sender, and
            // ShowPopoverOnPosition uses them later.
            superView = container;
            TranslationX = (int)container.TranslationX;
            TranslationY = (int)container.TranslationY;

            ScaleX = container.ScaleX;
            ScaleY = container.ScaleY;

            // A different sender closes any popover open for the previous one; Dismiss clears
            // viewSender, so the new sender is stored only afterwards.
            if (this.viewSender != viewSender)
            {
                if (this.viewSender != null)
                    this.Dismiss();

                if (listener != null)
                    listener.PopoverWillShow(this);

                this.viewSender = viewSender;

                // The order matters: AvailablePositions needs superView, BestPosition sets _arrow,
                // and ShowPopoverOnPosition reads _arrow before Show displays the window.
                Rect senderPosition = GetLocationOnScreen(viewSender);
                List<Rect> positions = AvailablePositions(senderPosition);

                Rect bestPosition = BestPosition(positions);

                ShowPopoverOnPosition(bestPosition, senderPosition);

                Show();

                if (listener != null)
                    listener.PopoverDidShow(this);
            }
        }

        /// <summary>
        /// Clears the sender so the next show call for that view opens again. It then puts its own
        /// window back to the gallery strip at the bottom of the display.
        /// </summary>
        public override void Dismiss()
        {
            // The listener hears the dismiss both before and after the base dialog closes.
            if (listener != null)
                listener.PopoverWillDismiss(this);

            viewSender = null;

            base.Dismiss();

            if (listener != null)
                listener.PopoverDidDismiss(this);

            // The window is reset only when the fragment and its view exist; otherwise the dismiss
            // ends after the listener calls.
            if (_pvf != null && _pvf.View != null)
            {
                if (_pvf.GetPELV() != null && _pvf.GetPELV().expandableListView != null)
                    _pvf.GetPELV().expandableListView.Alpha = 255; // return to original

                if (Window != null)
                {
                    Window.SetBackgroundDrawableResource(com.companyname.prolandscapecontractor.Resource.Drawable.AppBackground);
                    Window.Attributes.Alpha = 60;
                    Window.SetLayout((int)_pvf.fGalleryWidth, _pvf.View.Height);
                    // Places the window so that its bottom edge meets nDisplayHeight.
                    Window.Attributes.Y = (_pvf.nDisplayHeight) - _pvf.View.Height;
                }
            }
        }
    }
}
