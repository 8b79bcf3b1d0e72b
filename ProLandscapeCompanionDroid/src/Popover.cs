/*
 * Shows a dialog as a popover anchored to a sender view, with an arrow image pointing at it. A
 * caller passes a container and a sender to showPopoverFromRectInViewGroup, which records the
 * container's translation and scale, builds four candidate regions around the sender, picks a
 * side, lays out the window and arrow, and only then shows the dialog. The chosen side is carried
 * in _arrow from BestPosition to ShowPopoverOnPosition, and the current sender is held in
 * viewSender from show until Dismiss. Subclasses can fill the content through AddContentView;
 * PopoverExpandableListView sets a layout with an expandable list and feeds it products.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    public abstract class Popover: Dialog
    {
        /// <summary>
        /// The first four values double as indices into the list from AvailablePositions: Down is
        /// the region above the sender, Left the region to its right, Up the region below, Right
        /// the region to its left; Better asks BestPosition to choose.
        /// </summary>
        public enum Arrow { Down, Left, Up, Right, Better };
        /// <summary>
        /// Container passed to the last show call; its parent and grandparent are read for bounds,
        /// so it must be attached under at least one parent.
        /// </summary>
        ViewGroup superView = null;
        /// <summary>
        /// Optional; each show and dismiss step notifies it only when it is non-null.
        /// </summary>
        public IPopoverListener listener { get; set; }
        /// <summary>
        /// Sender of the popover now showing, or null after Dismiss; a show call for the same
        /// sender is ignored while this matches.
        /// </summary>
        View viewSender = null;

        /// <summary>
        /// Side requested by the caller; Better lets BestPosition pick the first region that fits.
        /// </summary>
        public Arrow arrow { get; set; }
        /// <summary>
        /// Side actually used for layout, written by BestPosition; if Better finds no fitting
        /// region it keeps its previous value.
        /// </summary>
        Arrow _arrow { get; set; }
        /// <summary>
        /// Only its width and height are used, as the window size and for the fit test; the
        /// constructor starts it at 100 by 100.
        /// </summary>
        public Rect PopoverSize { get; set; }

        public Popover(Context context, InteractiveDesignActivity ida): base(context, Resource.Style.PopoverDialog)
        {
            PopoverSize = new Rect(0, 0, 100, 100);
            _ida = ida;
            _context = context;
        }
        Context _context = null;
        InteractiveDesignActivity _ida;

        /// <summary>
        /// Screen rectangle of a view: its on-screen top-left corner plus its current width and
        /// height.
        /// </summary>
        private Rect GetLocationOnScreen(View v)
        {
            int[] location = new int[2];
            v.GetLocationOnScreen(location);
            return new Rect(location[0], location[1], location[0] + v.Width, location[1] + v.Height);
        }
        /// <summary>
        /// Returns four regions in Arrow order, sized to the grandparent of superView when it
        /// exists and to superView otherwise, with the sender's edges shifted by the offset between
        /// superView and that frame. The above, right and left regions clamp a negative edge to 0;
        /// the below region does not.
        /// </summary>
        private List<Rect> AvailablePositions(Rect senderPosition)
        {
            Rect view;
            if (superView.Parent.Parent != null)
                view = GetLocationOnScreen((View)superView.Parent.Parent);
            else
                view = GetLocationOnScreen(superView);

            int top = superView.Top - view.Top;
            int left = superView.Left - view.Left;

            var positions = new List<Rect>();

            Rect rect = new Rect(0, 0, view.Width(), (senderPosition.Top + top >= 0 ? senderPosition.Top + top : 0));
            positions.Add(rect);

            rect = new Rect(senderPosition.Right + left >= 0 ? senderPosition.Right + left : 0, 0, view.Width(), view.Height());
            positions.Add(rect);

            rect = new Rect(0, senderPosition.Bottom + top, view.Width(), view.Height());
            positions.Add(rect);

            rect = new Rect(0, 0, senderPosition.Left + left >= 0 ? senderPosition.Left + left : 0, view.Height());
            positions.Add(rect);
            return positions;
        }

        /// <summary>
        /// With a fixed side this returns that region without checking fit. With Better it scans
        /// Down, Left, Up, Right and stops at the first region at least as wide and tall as
        /// PopoverSize, returning null when none fits.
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
                for (int i = 0; i < 4 && bestPosition == null; i++)
                {
                    Rect rect = positions[i];
                    if (rect.Width() >= PopoverSize.Width() && rect.Height() >= PopoverSize.Height())
                    {
                        bestPosition = rect;
                        _arrow = (Arrow)i;
                    }
                }

            return bestPosition;
        }

        /// <summary>
        /// Snapshot of the container's transform, taken in showPopoverFromRectInViewGroup before
        /// layout runs.
        /// </summary>
        int TranslationX, TranslationY;
        float ScaleX, ScaleY;
        /// <summary>
        /// Window placement is driven by _arrow and senderPosition, which is changed in place;
        /// rectPop, the screen bounds of superView's parent, keeps the window and arrow inside.
        /// </summary>
        private void ShowPopoverOnPosition(Rect rect, Rect senderPosition)
        {
            Rect rectPop = GetLocationOnScreen((View)superView.Parent);
            // Runs only when both scales differ from 1. The sender is moved back by the
            // translation, clipped at the top-left (a left of -10 with width 50 becomes left 0,
            // width 40), then scaled about the container's untranslated origin: origin 100, left
            // 300, ScaleX 2 gives left 500 and width doubled.
            if (ScaleX != 1 && ScaleY != 1)
            {
                Rect rectPop2 = GetLocationOnScreen(superView);
                rectPop2.Left -= TranslationX;
                rectPop2.Top -= TranslationY;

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

                senderPosition.Top = (int)((senderPosition.Top - rectPop2.Top) * ScaleY) + rectPop2.Top;
                senderPosition.Left = (int)((senderPosition.Left - rectPop2.Left) * ScaleX) + rectPop2.Left;
                width = (int)(width * ScaleX);
                height = (int)(height * ScaleY);
                senderPosition.Right = senderPosition.Left + width;
                senderPosition.Bottom = senderPosition.Top + height;
            }
            var imgArrow = (ImageView)FindViewById(Resource.Id.imgArrow);
            var vg = (LinearLayout)FindViewById(Resource.Id.content);
            var rl = (RelativeLayout)FindViewById(Resource.Id.parent);
            // Both views are detached so they can be re-added below with fresh layout rules for
            // the chosen side.
            rl.RemoveView(imgArrow);
            rl.RemoveView(vg);
            var paramsO = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            var paramsArrow = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            WindowManagerLayoutParams lpWindow = Window.Attributes;
            lpWindow.Width = PopoverSize.Width();
            lpWindow.Height = PopoverSize.Height();
            // Left and top gravity makes X and Y offsets from the top-left corner, matching the
            // screen coordinates used here.
            lpWindow.Gravity = GravityFlags.Left | GravityFlags.Top;
            // Trims the sender's bottom and right edges to rectPop so the arrow margins below are
            // measured against its visible part.
            if (senderPosition.Top + senderPosition.Height() > rectPop.Height() + rectPop.Top)
                senderPosition.Bottom -= senderPosition.Top + senderPosition.Height() - rectPop.Height() - rectPop.Top;

            if (senderPosition.Left + senderPosition.Width() > rectPop.Width() + rectPop.Left)
                senderPosition.Right -= senderPosition.Left + senderPosition.Width() - rectPop.Width() - rectPop.Left;
            switch (_arrow)
            {
                // Popover above the sender, centred on it. Example: rectPop left 0, sender 20 to
                // 60, width 300 gives X of -110, so X is pinned to 0 with margins 20 and 240,
                // leaving the arrow band over 20 to 60.
                case Arrow.Down:
                    lpWindow.X = senderPosition.Left + senderPosition.Width() / 2 - PopoverSize.Width() / 2;
                    lpWindow.Y = senderPosition.Top - PopoverSize.Height();
                    imgArrow.SetImageResource(Resource.Drawable.panel_point_down);
                    paramsArrow.AddRule(LayoutRules.AlignParentLeft);
                    paramsArrow.AddRule(LayoutRules.AlignParentRight);
                    paramsArrow.AddRule(LayoutRules.AlignParentBottom);
                    if (lpWindow.X < rectPop.Left)
                    {
                        lpWindow.X = rectPop.Left;
                        paramsArrow.LeftMargin = senderPosition.Left - rectPop.Left;
                        paramsArrow.RightMargin = lpWindow.Width - senderPosition.Right + rectPop.Left;
                    }
                    else if (lpWindow.X + lpWindow.Width > rectPop.Width() + rectPop.Left)
                    {
                        lpWindow.X = rectPop.Width() + rectPop.Left - lpWindow.Width;
                        paramsArrow.LeftMargin = senderPosition.Left - lpWindow.X;
                        paramsArrow.RightMargin = lpWindow.X + lpWindow.Width - senderPosition.Right;
                    }

                    // Content sits above the arrow, which is pinned to the window bottom.
                    paramsO.AddRule(LayoutRules.Above, imgArrow.Id);
                    break;
                // Popover to the right of the sender, centred vertically; when pinned to the top
                // of rectPop the arrow's top margin is kept at 0 or more.
                case Arrow.Left:
                    lpWindow.X = senderPosition.Left + senderPosition.Width();
                    lpWindow.Y = senderPosition.Top + senderPosition.Height() / 2 - PopoverSize.Height() / 2;
                    imgArrow.SetImageResource(Resource.Drawable.panel_point_left);
                    paramsArrow.AddRule(LayoutRules.AlignParentLeft);
                    paramsArrow.AddRule(LayoutRules.AlignParentBottom);
                    paramsArrow.AddRule(LayoutRules.AlignParentTop);
                    if (lpWindow.Y < rectPop.Top)
                    {
                        lpWindow.Y = rectPop.Top;
                        paramsArrow.TopMargin = senderPosition.Top - rectPop.Top;
                        if (paramsArrow.TopMargin < 0)
                        {
                            paramsArrow.TopMargin = 0;
                        }
                        paramsArrow.BottomMargin = lpWindow.Height - senderPosition.Bottom + rectPop.Top;   
                    }
                    else if (lpWindow.Y + lpWindow.Height > rectPop.Height() + rectPop.Top)
                    {
                        lpWindow.Y = rectPop.Height() + rectPop.Top - lpWindow.Height;
                        paramsArrow.TopMargin = senderPosition.Top - lpWindow.Y;
                        paramsArrow.BottomMargin = lpWindow.Y + lpWindow.Height - senderPosition.Bottom;
                    }

                    paramsO.AddRule(LayoutRules.RightOf, imgArrow.Id);
                    break;
                // Popover to the left of the sender, centred vertically, with the arrow on its
                // right edge.
                case Arrow.Right:
                    lpWindow.X = senderPosition.Left - PopoverSize.Width();
                    lpWindow.Y = senderPosition.Top + senderPosition.Height() / 2 - PopoverSize.Height() / 2;
                    imgArrow.SetImageResource(Resource.Drawable.panel_point_right);
                    paramsArrow.AddRule(LayoutRules.AlignParentTop);
                    paramsArrow.AddRule(LayoutRules.AlignParentRight);
                    paramsArrow.AddRule(LayoutRules.AlignParentBottom);
                    if (lpWindow.Y < rectPop.Top)
                    {
                        lpWindow.Y = rectPop.Top;
                        paramsArrow.TopMargin = senderPosition.Top - rectPop.Top;
                        if (paramsArrow.TopMargin < 0)
                        {
                            paramsArrow.TopMargin = 0;
                        }
                        paramsArrow.BottomMargin = lpWindow.Height - senderPosition.Bottom + rectPop.Top;   
                    }
                    else if (lpWindow.Y + lpWindow.Height > rectPop.Height() + rectPop.Top)
                    {
                        paramsArrow.TopMargin = (lpWindow.Y + lpWindow.Height - rectPop.Height() - rectPop.Top) * 2;
                    }

                    paramsO.AddRule(LayoutRules.LeftOf, imgArrow.Id);
                    break;
                // Popover below the sender; when pinned left, both margins treat a sender that
                // starts left of the window as starting at the window edge.
                case Arrow.Up:
                    lpWindow.X = senderPosition.Left + senderPosition.Width() / 2 - PopoverSize.Width() / 2;
                    lpWindow.Y = senderPosition.Top + senderPosition.Height();
                    imgArrow.SetImageResource(Resource.Drawable.panel_point_up);
                    paramsArrow.AddRule(LayoutRules.AlignParentLeft);
                    paramsArrow.AddRule(LayoutRules.AlignParentRight);
                    paramsArrow.AddRule(LayoutRules.AlignParentTop);
                    if (lpWindow.X < rectPop.Left)
                    {
                        lpWindow.X = rectPop.Left;
                        paramsArrow.LeftMargin = senderPosition.Left < lpWindow.X ? 0 : senderPosition.Left - lpWindow.X;
                        paramsArrow.RightMargin = lpWindow.X + lpWindow.Width - (senderPosition.Right < lpWindow.X ? lpWindow.X : senderPosition.Right);
                    }
                    else if (lpWindow.X + lpWindow.Width > rectPop.Width() + rectPop.Left)
                    {
                        lpWindow.X = rectPop.Width() + rectPop.Left - lpWindow.Width;
                        paramsArrow.LeftMargin = senderPosition.Left - lpWindow.X;
                        paramsArrow.RightMargin = lpWindow.X + lpWindow.Width - senderPosition.Right;
                    }

                    paramsO.AddRule(LayoutRules.Below, imgArrow.Id);
                    break;
            }

            // Subclass hook runs while the content layout is detached, before both views are
            // re-added with the new rules.
            AddContentView(vg);
            rl.AddView(vg, paramsO);
            rl.AddView(imgArrow, paramsArrow);
        }
        /// <summary>
        /// Empty by default; override to populate the content layout each time the popover is laid
        /// out.
        /// </summary>
        public virtual void AddContentView(LinearLayout linearLayout)
        {
        }
        /// <summary>
        /// Calls run in a fixed order: dismiss any other sender, notify will-show, compute regions,
        /// choose a side, lay out, Show, then notify did-show. Layout must come before Show because
        /// it writes the window attributes the dialog opens with.
        /// </summary>
        public void showPopoverFromRectInViewGroup(ViewGroup container, View viewSender)
        {
            superView = container;
            TranslationX = (int)container.TranslationX;
            TranslationY = (int)container.TranslationY;
            ScaleX = container.ScaleX;
            ScaleY = container.ScaleY;
            if (this.viewSender != viewSender)
            {
                if (this.viewSender != null)
                    Dismiss();
                if (listener != null)
                    listener.PopoverWillShow(this);
                this.viewSender = viewSender;
                Rect rect = GetLocationOnScreen(viewSender);
                List<Rect> listRect = AvailablePositions(rect);
                Rect best = BestPosition(listRect);
                ShowPopoverOnPosition(best, rect);
                Show();
                if (listener != null)
                    listener.PopoverDidShow(this);
            }
        }

        /// <summary>
        /// Clearing viewSender lets the next show call for the same sender go through. After the
        /// base dismiss, the host activity's list and this dialog's window are reset to the gallery
        /// width and the host view's height, aligned to the bottom of the display height.
        /// </summary>
        public override void Dismiss()
        {
            if (listener != null)
                listener.PopoverWillDismiss(this);
            viewSender = null;
            base.Dismiss();
            if (listener != null)
                listener.PopoverDidDismiss(this);

            if (_ida != null && _ida.View != null)
            {
                if (_ida.GetPELV() != null && _ida.GetPELV().expandableListView != null)
                    _ida.GetPELV().expandableListView.Alpha = 255.0F;

                if (Window != null)
                {
                    Window.SetBackgroundDrawableResource(Resource.Drawable.background_bottom);
                    Window.Attributes.Alpha = 60.0F;
                    Window.SetLayout((int)_ida.fGalleryWidth, _ida.View.Height);
                    Window.Attributes.Y = _ida.nDisplayHeight - _ida.View.Height;
                }
            }
        }
    }

    /// <summary>
    /// Popover whose content comes from the popover_material layout, holding the expandable list
    /// looked up in the constructor.
    /// </summary>
    public class PopoverExpandableListView : Popover
    {
        /// <summary>
        /// Separate from the base class's private host reference; both are set from the same
        /// constructor argument.
        /// </summary>
        public InteractiveDesignActivity _ida = null;
        public ExpandableListView expandableListView = null;
        public ProductExpandableListAdapter iela = null;

        public PopoverExpandableListView(Context context, InteractiveDesignActivity ida): base(context, ida)
        {
            this.SetContentView(Resource.Layout.popover_material);
            expandableListView = (ExpandableListView)this.FindViewById(Resource.Id.expandableListView);
            _ida = ida;
        }

        /// <summary>
        /// Builds a new adapter from the list and gallery size and attaches it, replacing any
        /// adapter set by an earlier call.
        /// </summary>
        public void GetData(List<Product> list, int nGallerySize)
        {
            iela = new ProductExpandableListAdapter(LayoutInflater.FromContext(this.Context), list, nGallerySize);
            expandableListView.SetAdapter(iela);
        }
    }
}
