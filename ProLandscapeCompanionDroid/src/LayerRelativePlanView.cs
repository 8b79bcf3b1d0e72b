/*
 * Turns single-finger touches on a plan image into edits of point lists held by the owning
 * fragment, with one set of lists per drawing layer: property lines, house outlines, pavers,
 * edging and plant symbols. OnTouchEvent moves each touch into child-0 coordinates, then takes one
 * of three paths. Down hit-tests vertices, shape handles and midpoints and may add a point. Move
 * drags the selected vertex or a whole section. Up pushes each non-empty line layer to its overlay
 * and rebuilds midpoints and sections. The selection and drag state that Down writes to the
 * fragment (bSelect, nSelectIndex, bMove, movePoint, nMoveIndex) is what later Move events read,
 * so a gesture depends on its Down coming first. AddGalleryObject feeds a made-up touch into the
 * same path, and the attach, detach and resize helpers act on the layout itself.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System;
using Java.Interop;
using System.Collections.Generic;
using Android.Text;
using Android.Text.Method;
using Android.App;
using Android.Animation;
using Android.Content.PM;
using Android.OS;
using Orientation = Android.Content.Res.Orientation;
using Android.Views.InputMethods;
using Android.Text.Style;
using Android.Views.Animations;
using System.Collections.Generic;
using Java.Util;
using Java.Text;
using Android.Hardware;
using Android.Util;
using Java.Lang;
using ProPresenter;



namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// Touch layer over the plan image, which is child 0. Every touch is converted into child-0
    /// coordinates and routed by _pvf.nDrawMode. Odd modes 1, 3, 9, 7 and 5 add new points; the
    /// even modes 2, 4, 10, 8 and 6 only edit existing ones.
    /// </summary>
    public class LayerRelativePlanView : RelativeLayout, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Owner of all drawing state. The handlers read and write the fragment's point lists,
        /// selection fields, overlays and offsets, and keep nothing in this view, so every change
        /// is seen at once by the overlays and by the next touch event.
        /// </summary>
        private PlanViewFragment _pvf;
        /// <summary>
        /// Kept only so it can be passed to each overlay constructor when a layer gets its first
        /// tap.
        /// </summary>
        private Context _context;


        /// <summary>
        /// The fragment must already have an Activity when touches arrive, because every overlay
        /// refresh goes through RunOnUiThread on it. When a layer's overlay is first placed, the
        /// fragment's View is cast to HVScrollView.
        /// </summary>
        public LayerRelativePlanView(Context context, PlanViewFragment pvf) : base(context)
        {
            _pvf = pvf;
            _context = context;

            // The view listens to its own touches, so OnTouch and OnTouchEvent share one handler.
            this.SetOnTouchListener(this);
        }

        /// <summary>
        /// Reattaches a child at a given slot without a full add. The index may equal ChildCount,
        /// which appends the child. A null child or an out-of-range index is ignored, and any
        /// exception is swallowed.
        /// </summary>
        public void AttachView(Android.Views.View child, int index, ViewGroup.LayoutParams @params)
        {
            try
            {
                if (child != null && index >= 0 && index <= ChildCount)
                {
                    // Unlike AddView, this call does not start a new layout by itself, so callers
                    // pair it with RequestLayout or Invalidate when the change has to show.
                    AttachViewToParent(child, index, @params);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Detaches the child at a given slot. Nothing happens on an empty layout or an
        /// out-of-range index, and any exception is swallowed.
        /// </summary>
        public void DetachView(int index)
        {
            try
            {
                if (index >= 0 && ChildCount > 0 && index < ChildCount)
                {
                    // A detached child is taken out of the child list but not fully removed. It is
                    // expected to be attached again with AttachView or removed by the caller.
                    DetachViewFromParent(index);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Sets the layout size one pixel smaller and then back to the current size, then requests
        /// a layout. The final size stays width by height; for example, 800x600 stays 800x600.
        /// </summary>
        public void ForceScale()
        {
            // Width and Height are the size from the last layout pass, and both are 0 before the
            // first one.
            int width = this.Width;
            int height = this.Height;
            // With a size of 0 this passes -1, which is the value of LayoutParams.MatchParent. For
            // that moment the layout asks for its parent's full size instead of a tiny one.
            this.LayoutParameters = new FrameLayout.LayoutParams(width - 1, height - 1);
            // Each assignment to LayoutParameters already asks for a layout. The two run back to
            // back with nothing drawn between them, so the next pass sees only this final size.
            this.LayoutParameters = new FrameLayout.LayoutParams(width, height);
            // Requests the layout pass directly, even when the size ends up unchanged.
            RequestLayout();
        }


        /// <summary>
        /// Places a gallery object by faking a touch at the centre of the visible area. The fake
        /// touch goes through the normal Down path, so snapping and mode rules apply to it as well.
        /// </summary>
        public void AddGalleryObject(float fX, float fY, PlanProduct p)
        {
            // RunOnUiThread lets any thread call this method. When the caller is already on the UI
            // thread, the action runs at once.
            _pvf.Activity.RunOnUiThread(() =>
            {
                // When the fragment has no view there is nothing to place on, and the call does
                // nothing.
                if (_pvf.View != null)
                {
                    // Posting to the fragment view delays the fake touch until that view has been
                    // laid out, so Width, Height and the child position are valid.
                    _pvf.View.Post(() =>
                    {
                        // The point is the centre of this view, moved into child-0 space, plus the
                        // fragment's view offset. For example, a width of 1000, a child X of -200
                        // and an offset of 0 give X = 500 + 200 = 700.
                        Point ptTap = new Point((int)(this.Width / 2 - this.GetChildAt(0).GetX()) + _pvf.nViewXOffset, (int)(this.Height / 2 - this.GetChildAt(0).GetY()) + _pvf.nViewYOffset);  // arbitrary touch point
                        // The event is dispatched as PointerDown, which the switch handles the
                        // same as Down.
                        DispatchTouchEvent(MotionEvent.Obtain(1, 1, MotionEventActions.PointerDown, ptTap.X, ptTap.Y, MetaKeyStates.ShiftMask));
                        // Both this layer and the fragment view are redrawn, so an overlay added
                        // by the fake touch shows without waiting for another event.
                        Invalidate();
                        _pvf.View.Invalidate();


                    });
                }
            });
        }


        /// <summary>
        /// Handles every touch on the layer and requires child 0 to exist, because its position is
        /// read before anything else. Each layer's block checks nDrawMode, so in Down and in the
        /// drag branches only the layer that matches the current mode acts. Up instead visits every
        /// non-empty line layer. When Move hits one of its early break statements, the whole switch
        /// section is left, and later layers' blocks do not run for that event.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Converts the touch from view space into plan-image space by removing child 0's
            // scroll and translation offset. For example, a touch at 300 with the child at X =
            // -100 becomes 400.
            Point pt = new Point((int)(e.GetX() - this.GetChildAt(0).GetX()), (int)(e.GetY() - this.GetChildAt(0).GetY()));
            // Every drawing branch requires fewer than two pointers, so pinch and other two-finger
            // gestures never edit points.
            int ptrcount = e.PointerCount;


            // e.Action keeps the pointer index bits, so PointerDown matches only a pointer with
            // index 0, and Pointer2Down matches a pointer with index 1. Other indices match no
            // case and fall through to the return.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                // A real PointerDown or Pointer2Down always carries at least two pointers, so the
                // ptrcount < 2 tests below let through only a plain Down and the one-pointer event
                // made by AddGalleryObject.
                case MotionEventActions.PointerDown:
                case MotionEventActions.Pointer2Down:


                    // Property lines: mode 1 adds points and mode 2 edits them. The steps below
                    // must run in order: split into sections, snap, hit-test vertices, hit-test
                    // move handles, hit-test midpoints, then add.
                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT))
                    {

                        // The list is created lazily, so the first tap in a fresh layer works on
                        // an empty list. A list with fewer than two points skips the vertex,
                        // handle and midpoint tests, so its only point can't be selected by a tap.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT) && _pvf.propertyPoints == null) _pvf.propertyPoints = new List<Point>();
                        // Ppa is created only once a point exists. On the very first tap it stays
                        // null and is created by a later Down.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT) && _pvf.propertyPoints != null && _pvf.propertyPoints.Count > 0 && _pvf.Ppa == null) _pvf.Ppa = new List<PointArray>();




                        // Rebuilds Ppa from the flat point list. A point at (-1,-1) marks the end
                        // of a shape. For example, [A,B,(-1,-1),C] becomes [[A,B],[C]]. A trailing
                        // (-1,-1) does not open an empty section.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT) && _pvf.propertyPoints != null && _pvf.propertyPoints.Count > 1 && _pvf.Ppa != null)        // read in all points for shapes
                        {
                            // The sections are rebuilt from scratch on every Down, so Ppa always
                            // matches the flat list as it stands before this tap changes it.
                            _pvf.Ppa.Clear();
                            // Collects the section being read. After a terminator, its contents
                            // are copied out and the list is emptied for the next section.
                            PointArray intPointArray = new PointArray();
                            for (int nCount = 0; nCount < _pvf.propertyPoints.Count; nCount++)
                            {
                                if (_pvf.propertyPoints[nCount].X == -1 && _pvf.propertyPoints[nCount].Y == -1)          // end of section 
                                {
                                    // A terminator on the last index is not handled here. It falls
                                    // through, is skipped by the add check, and the final-index
                                    // check then closes the section. So [A,B,(-1,-1)] becomes
                                    // [[A,B]].
                                    if (nCount < _pvf.propertyPoints.Count - 1)          // more to read
                                    {
                                        PointArray newPointArray = new PointArray();
                                        // The section is copied before intPointArray is cleared
                                        // and reused. Without the copy, every section stored in
                                        // Ppa would share the same emptied list.
                                        for (int nPCount = 0; nPCount < intPointArray.Points.Count; nPCount++) newPointArray.Points.Add(intPointArray.Points[nPCount]);
                                        // A terminator at index 0 stores an empty section, so
                                        // [(-1,-1),A] becomes [[],[A]].
                                        _pvf.Ppa.Add(newPointArray);
                                        intPointArray.Points.RemoveRange(0, intPointArray.Points.Count);

                                        continue;
                                    }
                                }
                                // Both coordinates must differ from -1 for a point to count. A
                                // point such as (-1,50) is also left out of every section, though
                                // it stays in the flat list.
                                if (_pvf.propertyPoints[nCount].X != -1 && _pvf.propertyPoints[nCount].Y != -1) intPointArray.Points.Add(_pvf.propertyPoints[nCount]);

                                // The last section is added on the final index, whether or not a
                                // terminator came before it.
                                if (nCount == _pvf.propertyPoints.Count - 1)               // end of points
                                {
                                    // The last section is the collecting list itself rather than a
                                    // copy. That list is not used again after the loop, so nothing
                                    // else empties it.
                                    _pvf.Ppa.Add(intPointArray);
                                }

                            }
                        }




                        PointF ptF = new PointF(pt.X, pt.Y);
                        // The base grid is 6 px. Snap2 is tested before Snap3, so when both are
                        // set the grid is 12.
                        float fXSnap = 6;
                        float fYSnap = 6;
                        if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                        else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                        // Snaps X to the nearest multiple of the grid, with exact halves rounding
                        // up. With a grid of 6: 8 % 6 = 2, which is below 3, so 8 becomes 6. 10 %
                        // 6 = 4, so 10 becomes 12. The grid is 6, 12 with Snap2, or 24 with Snap3.
                        if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                        // Y uses the same rule as X. A negative coordinate, which comes from a
                        // touch left of or above child 0, rounds toward zero: -8 % 6 is -2, which
                        // is below 3, so -8 becomes -6.
                        if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                        // The snapped values are whole numbers, so the casts keep them exactly. pt
                        // itself is changed, and every later test and add in this block uses the
                        // snapped point.
                        pt.X = (int)ptF.X;
                        pt.Y = (int)ptF.Y;



                        // The selection is reset before every new hit test, so a tap that misses
                        // everything leaves nothing selected.
                        _pvf.bSelect = false;
                        // nSelectIndex -1 means no vertex. The drag branches test it together with
                        // bSelect.
                        _pvf.nSelectIndex = -1;

                        // Vertex hit test: a square of ±fFingerSize around the snapped touch. The
                        // first match in list order wins, and (-1,-1) terminators are skipped.
                        if (_pvf.propertyPoints.Count > 1)
                        {
                            // Half the width of the square vertex hit box, in child-0 pixels.
                            // Scale1 gives 25, and Scale3 or Scale4 gives 20.
                            float fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 25;
                            // This test comes after the Scale1 test, so with Scale1 and Scale3
                            // both set the box is 20.
                            if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4) fFingerSize = 20;



                            // ptT is replaced by each list entry in turn. The object made here is
                            // never compared.
                            Point ptT = new Point();
                            for (int nCount = 0; nCount < _pvf.propertyPoints.Count; nCount++)
                            {
                                ptT = _pvf.propertyPoints[nCount];
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                // The box is inclusive on both sides. For example, a snapped touch
                                // at (120,120) with a size of 30 hits any vertex with X and Y
                                // between 90 and 150.
                                if (ptT.X >= pt.X - fFingerSize && ptT.X <= pt.X + fFingerSize
                                    && ptT.Y >= pt.Y - fFingerSize && ptT.Y <= pt.Y + fFingerSize)
                                {
                                    _pvf.bSelect = true;
                                    _pvf.nSelectIndex = nCount;

                                    break;
                                }
                            }

                        }


                        // Move state is cleared on every Down. The Move handler acts only when
                        // movePoint is not (-1,-1).
                        _pvf.bMove = false;

                        // movePoint is created only once. Here its coordinates are reset in place.
                        // A handle hit below replaces it with a new object.
                        if (_pvf.movePoint == null) _pvf.movePoint = new Point();
                        _pvf.movePoint.X = -1;
                        _pvf.movePoint.Y = -1;
                        // nMoveIndex -1 means no whole section is being dragged. The Move handler
                        // also checks it before shifting a section.
                        _pvf.nMoveIndex = -1;


                        // In edit mode, the handle used to move a whole shape sits 70 px up and to
                        // the left of each section's first point. The hit box for this handle is
                        // larger than the vertex box.
                        if (_pvf.propertyPoints.Count > 1 && _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                        {
                            // The handle box is larger than the vertex box: 40 by default, 30 with
                            // Scale1, 50 with Scale3 and 55 with Scale4.
                            float fFingerSize = 40;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale3) fFingerSize = 50;
                            // Scale4 is checked last, so it wins over the other scale settings.
                            if (ProPresenter.App.Settings.Scale4) fFingerSize = 55;

                            // The fragment builds the sections with closing turned off when Ppa is
                            // missing.
                            if (_pvf.Ppa == null) _pvf.BuildPropertyArray(false);

                            if (_pvf.Ppa != null && _pvf.Ppa.Count > 0)
                            {
                                for (int nCount = 0; nCount < _pvf.Ppa.Count; nCount++)
                                {
                                    for (int nPCount = 0; nPCount < _pvf.Ppa[nCount].Points.Count; nPCount++)
                                    {
                                        // The test is true only for index 0 of a section that
                                        // starts with a real point. At any other index the loop
                                        // body does nothing.
                                        if (nPCount == 0 && _pvf.Ppa[nCount].Points[nPCount].X != -1 && _pvf.Ppa[nCount].Points[nPCount].Y != -1)
                                        {
                                            PointF fptPP = new PointF(_pvf.Ppa[nCount].Points[nPCount]);
                                            // For example, a section starting at (300,200) has its
                                            // handle at (230,130). A snapped touch at (250,150)
                                            // with a size of 40 lies within 40 of it on both axes,
                                            // so it hits.
                                            fptPP.X -= 70; fptPP.Y -= 70;

                                            if (fptPP.X >= pt.X - fFingerSize && fptPP.X <= pt.X + fFingerSize
                                                && fptPP.Y >= pt.Y - fFingerSize && fptPP.Y <= pt.Y + fFingerSize)
                                            {
                                                _pvf.bMove = true;
                                                // The snapped touch becomes the drag anchor. Each
                                                // Move measures the finger's shift from this point.
                                                _pvf.movePoint = new Point(pt);
                                                // Grabbing a handle cancels any vertex selection, so
                                                // the Move handler drags the whole section instead
                                                // of one vertex.
                                                _pvf.nSelectIndex = -1;
                                                // The loop over sections does not stop after a hit,
                                                // so if two handles both cover the touch, the later
                                                // section's index is kept.
                                                _pvf.nMoveIndex = nCount;
                                            }
                                            // Only the first point of each section is tested, so
                                            // the loop stops after index 0.
                                            break;
                                        }
                                    }
                                }
                            }




                        }


                        // Midpoint hit test. Runs only in edit mode and only when no vertex was
                        // hit.
                        if (!_pvf.bSelect && _pvf.propertyPoints != null && _pvf.propertyPoints.Count > 1 && _pvf.propertyMidPoints != null && _pvf.propertyMidPoints.Count > 1 && _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                        {
                            Point ptT = new Point();
                            // Runs over every midpoint and stops at the first one that leads to an
                            // insert.
                            for (int nCount = 0; nCount < _pvf.propertyMidPoints.Count; nCount++)
                            {
                                // nMIndex is reset for each midpoint, so only a match found for
                                // the current midpoint leads to an insert.
                                int nMIndex = -1;
                                // The midpoint box uses the same sizes as the vertex box: 30, 25
                                // with Scale1, and 20 with Scale3 or Scale4.
                                float fFingerSize = 30;
                                if (ProPresenter.App.Settings.Scale1) fFingerSize = 25;
                                if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4) fFingerSize = 20;

                                Point ptM = _pvf.propertyMidPoints[nCount];
                                if (ptM.X >= pt.X - fFingerSize && ptM.X <= pt.X + fFingerSize
                                    && ptM.Y >= pt.Y - fFingerSize && ptM.Y <= pt.Y + fFingerSize)
                                {
                                    // bSelect is set as soon as the box is hit, even if no
                                    // consecutive pair gives this midpoint. The midpoint is kept
                                    // in ptT for the closing-edge step below.
                                    _pvf.bSelect = true;
                                    ptT = ptM;

                                    if (_pvf.propertyPoints.Count > 1)
                                    {
                                        // Finds the segment whose integer midpoint equals the
                                        // tapped midpoint. The midpoint is then inserted between
                                        // that segment's ends, which splits the segment. For
                                        // example, a midpoint of (60,0) between (0,0) and (120,0)
                                        // is inserted at index nC+1.
                                        for (int nC = 0; nC < _pvf.propertyPoints.Count - 1; nC++)
                                        {
                                            Point pt2M1 = _pvf.propertyPoints[nC];
                                            Point pt2M2 = _pvf.propertyPoints[nC + 1];

                                            // Integer division, the same way the midpoint list is
                                            // computed, so the coordinates compare exactly. For
                                            // example, (0,0) and (121,0) give (60,0).
                                            Point pt2M = new Point((pt2M1.X + pt2M2.X) / 2, (pt2M1.Y + pt2M2.Y) / 2);

                                            if (ptM.X == pt2M.X && ptM.Y == pt2M.Y)
                                            {
                                                nMIndex = nC + 1;
                                                break;
                                            }
                                        }
                                    }




                                }



                                // Without a consecutive match the loop goes on to the next
                                // midpoint. bSelect stays true, and nSelectIndex stays -1, which
                                // is the case the closing-edge step tests for.
                                if (nMIndex != -1)
                                {
                                    // The inserted vertex is the Point object held in the midpoint
                                    // list. Later edits replace it at its index instead of
                                    // changing it.
                                    _pvf.nSelectIndex = nMIndex;
                                    // The new vertex becomes selected, so dragging continues
                                    // moving it in the same gesture.
                                    _pvf.propertyPoints.Insert(nMIndex, ptM);
                                    break;
                                }

                            }

                            // With CloseShape on, a tapped midpoint that did not match a
                            // consecutive pair may lie on a closing edge: from a section's first
                            // point to another point in that section. The end point is found in
                            // the flat list and duplicated right after itself. The duplicate
                            // becomes the selected vertex.
                            if (ProPresenter.App.Settings.CloseShape && _pvf.nSelectIndex == -1 && _pvf.bSelect && ptT != null)
                            {
                                if (_pvf.Ppa != null && _pvf.Ppa.Count > 0)
                                {
                                    for (int nCount = 0; nCount < _pvf.Ppa.Count; nCount++)
                                    {
                                        for (int nC = 1; nC < _pvf.Ppa[nCount].Points.Count; nC++)
                                        {
                                            // Each section is read from index 1 on and paired with
                                            // its first point, so every possible closing edge of
                                            // the section is tried, not only the one to its last
                                            // point.
                                            Point pt1MR = _pvf.Ppa[nCount].Points[0];
                                            Point pt2MR = _pvf.Ppa[nCount].Points[nC];
                                            // Integer division again. For example, a first point
                                            // (0,0) and a point (100,50) give (50,25).
                                            Point ptMR = new Point((pt1MR.X + pt2MR.X) / 2, (pt1MR.Y + pt2MR.Y) / 2);

                                            if (ptT.X == ptMR.X && ptT.Y == ptMR.Y)
                                            {
                                                // The search in the flat list starts at index 1, so
                                                // a match at index 0 is never used. The first later
                                                // entry with the same coordinates is taken.
                                                for (int nO = 1; nO < _pvf.propertyPoints.Count; nO++)
                                                {
                                                    Point ptOI = _pvf.propertyPoints[nO];
                                                    if (pt2MR.X == ptOI.X && pt2MR.Y == ptOI.Y)
                                                    {
                                                        // For example, a flat list [A,B,C] with the closing
                                                        // edge A to C finds C at 2. nO becomes 3, and the
                                                        // same C object is inserted at 3, giving [A,B,C,C]
                                                        // with 3 selected.
                                                        nO++;
                                                        _pvf.nSelectIndex = nO;
                                                        _pvf.propertyPoints.Insert(nO, ptOI);
                                                        break;
                                                    }

                                                }



                                            }


                                        }


                                        if (_pvf.nSelectIndex != -1)
                                        {
                                            // Stops at the first section that produced an insert,
                                            // so one tap adds at most one point.
                                            break;
                                        }
                                    }
                                }

                            }
                        }





                        // Draw mode adds the tap as a new vertex only when nothing was selected
                        // and the point lies strictly inside child 0.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE)
                        {
                            // Zero is excluded, so a tap that snaps to X 0 or Y 0 adds nothing. A
                            // tap on or past the far edge of child 0 adds nothing as well.
                            if (pt.X > 0 && pt.Y > 0 && pt.X < this.GetChildAt(0).Width && pt.Y < this.GetChildAt(0).Height)
                            {
                                _pvf.propertyPoints.Add(pt);
                                // nSelectIndex now points at the new vertex while bSelect stays
                                // false. A drag in the same gesture therefore takes the path that
                                // replaces the last point.
                                _pvf.nSelectIndex = _pvf.propertyPoints.Count - 1;
                            }
                        }




                        // The polygon overlay is created on the first tap. Later taps only redraw
                        // it.
                        if (_pvf.propertyPolygon == null)
                        {
                            // The overlay is built once per layer, with the live point list, this
                            // layout and the fragment.
                            _pvf.propertyPolygon = new PropertyLinePolygon(_context, _pvf.propertyPoints, this, _pvf);

                            // Placement runs through RunOnUiThread on the fragment's Activity.
                            // Called from a touch, which is already on the UI thread, it runs at
                            // once.
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                if (_pvf.propertyPolygon != null)
                                {
                                    // The fragment's View must be an HVScrollView, or the cast
                                    // throws InvalidCastException.
                                    float fScaleF = ((HVScrollView)_pvf.View).GetScaleFactor();
                                    // Only the half-size margin scales with zoom. For example,
                                    // with nDisplayWidth 1000 and scale 2: nPolyW = 1000 + 500*2 =
                                    // 2000, and nPolyWO = 2000 - 1500 = 500. The overlay is
                                    // shifted by that amount only when zoomed in.
                                    int nPolyW = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f) * fScaleF);
                                    int nPolyH = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f) * fScaleF);
                                    int nPolyWO = nPolyW - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f));
                                    int nPolyHO = nPolyH - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f));

                                    // At a scale of 1 or less, the extra offset is 0 or negative
                                    // and is not used. The overlay then sits at the fragment
                                    // offset alone.
                                    if (fScaleF > 1)
                                    {
                                        _pvf.propertyPolygon.SetX(_pvf.nViewXOffset + nPolyWO);
                                        _pvf.propertyPolygon.SetY(_pvf.nViewYOffset + nPolyHO);
                                    }
                                    else
                                    {
                                        _pvf.propertyPolygon.SetX(_pvf.nViewXOffset);
                                        _pvf.propertyPolygon.SetY(_pvf.nViewYOffset);
                                    }
                                    // Redraws the new overlay after it has been moved.
                                    _pvf.propertyPolygon.Invalidate();
                                }
                            });



                        }
                        else
                        {
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                // Later taps only redraw. The overlay is not moved again here, so
                                // a zoom change after the first tap does not reposition it.
                                _pvf.propertyPolygon.Invalidate();
                            });
                        }

                    }



                    // House outline. Same sequence as the property branch: mode 3 adds points,
                    // mode 4 edits them, and the data lives in housePoints, Hpa and
                    // houseMidPoints.
                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINE || _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT))
                    {

                        // Same lazy creation as for property points. housePoints, Hpa and
                        // houseMidPoints are separate from the property lists, so each layer keeps
                        // its own sections and midpoints.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINE || _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT) && _pvf.housePoints == null) _pvf.housePoints = new List<Point>();
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINE || _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT) && _pvf.housePoints != null && _pvf.housePoints.Count > 0 && _pvf.Hpa == null) _pvf.Hpa = new List<PointArray>();



                        // Splits housePoints into Hpa sections at each (-1,-1) terminator, as for
                        // property points.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINE || _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT) && _pvf.housePoints != null && _pvf.housePoints.Count > 1 && _pvf.Hpa != null)        // read in all points for shapes
                        {
                            // Hpa is rebuilt on every Down from the current housePoints, before
                            // this tap changes them.
                            _pvf.Hpa.Clear();
                            PointArray intPointArray = new PointArray();
                            for (int nCount = 0; nCount < _pvf.housePoints.Count; nCount++)
                            {
                                if (_pvf.housePoints[nCount].X == -1 && _pvf.housePoints[nCount].Y == -1)          // end of section 
                                {
                                    if (nCount < _pvf.housePoints.Count - 1)          // more to read
                                    {
                                        PointArray newPointArray = new PointArray();
                                        // The section is copied before the collecting list is
                                        // emptied. For example, [A,B,(-1,-1),C,D] stores [A,B],
                                        // then [C,D] on the final index.
                                        for (int nPCount = 0; nPCount < intPointArray.Points.Count; nPCount++) newPointArray.Points.Add(intPointArray.Points[nPCount]);
                                        _pvf.Hpa.Add(newPointArray);
                                        intPointArray.Points.RemoveRange(0, intPointArray.Points.Count);

                                        continue;
                                    }
                                }
                                // A point with either coordinate at -1 is left out of the house
                                // section, as for property points.
                                if (_pvf.housePoints[nCount].X != -1 && _pvf.housePoints[nCount].Y != -1) intPointArray.Points.Add(_pvf.housePoints[nCount]);

                                if (nCount == _pvf.housePoints.Count - 1)               // end of points
                                {
                                    // The final house section is stored without a copy.
                                    _pvf.Hpa.Add(intPointArray);
                                }

                            }
                        }



                        PointF ptF = new PointF(pt.X, pt.Y);
                        float fXSnap = 6;
                        float fYSnap = 6;
                        // Snap2 makes the grid 12. For example, 17 % 12 is 5, which is below 6, so
                        // 17 becomes 12. 18 % 12 is 6, which is not below 6, so 18 becomes 24.
                        if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                        else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                        // Same grid snap as the property branch.
                        if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                        if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                        // The snapped house point replaces pt for every later test and add in this
                        // block.
                        pt.X = (int)ptF.X;
                        pt.Y = (int)ptF.Y;



                        // bSelect and nSelectIndex are single fields on the fragment, shared by
                        // every layer. After a mode switch they describe whichever layer the last
                        // Down set.
                        _pvf.bSelect = false;
                        _pvf.nSelectIndex = -1;

                        // With fewer than two house points, no vertex can be selected by a tap.
                        if (_pvf.housePoints.Count > 1)
                        {
                            float fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 25;
                            if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4) fFingerSize = 20;



                            Point ptT = new Point();
                            for (int nCount = 0; nCount < _pvf.housePoints.Count; nCount++)
                            {
                                ptT = _pvf.housePoints[nCount];
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                // For example, with a box of 25 under Scale1, a vertex at
                                // (200,100) is hit by a snapped touch at (222,78), since both
                                // differences are 22.
                                if (ptT.X >= pt.X - fFingerSize && ptT.X <= pt.X + fFingerSize
                                    && ptT.Y >= pt.Y - fFingerSize && ptT.Y <= pt.Y + fFingerSize)
                                {
                                    _pvf.bSelect = true;
                                    _pvf.nSelectIndex = nCount;

                                    break;
                                }
                            }

                        }




                        // The drag state is cleared on every house Down, as for property lines, so
                        // a Move without a handle hit never shifts a section.
                        _pvf.bMove = false;

                        if (_pvf.movePoint == null) _pvf.movePoint = new Point();
                        _pvf.movePoint.X = -1;
                        _pvf.movePoint.Y = -1;
                        _pvf.nMoveIndex = -1;


                        // Whole-shape handle, 70 px up and left of each house section's first
                        // point.
                        if (_pvf.housePoints.Count > 1 && _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                        {
                            // House handle sizes match the other layers: 40, 30 with Scale1, 50
                            // with Scale3 and 55 with Scale4.
                            float fFingerSize = 40;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale3) fFingerSize = 50;
                            if (ProPresenter.App.Settings.Scale4) fFingerSize = 55;


                            // The fragment builds the house sections with closing turned off when
                            // Hpa is missing.
                            if (_pvf.Hpa == null) _pvf.BuildHouseArray(false);

                            if (_pvf.Hpa != null && _pvf.Hpa.Count > 0)
                            {
                                for (int nCount = 0; nCount < _pvf.Hpa.Count; nCount++)
                                {
                                    for (int nPCount = 0; nPCount < _pvf.Hpa[nCount].Points.Count; nPCount++)
                                    {
                                        if (nPCount == 0 && _pvf.Hpa[nCount].Points[nPCount].X != -1 && _pvf.Hpa[nCount].Points[nPCount].Y != -1)
                                        {
                                            PointF fptPP = new PointF(_pvf.Hpa[nCount].Points[nPCount]);
                                            // For example, a house section starting at (500,400)
                                            // has its handle at (430,330).
                                            fptPP.X -= 70; fptPP.Y -= 70;

                                            if (fptPP.X >= pt.X - fFingerSize && fptPP.X <= pt.X + fFingerSize
                                                && fptPP.Y >= pt.Y - fFingerSize && fptPP.Y <= pt.Y + fFingerSize)
                                            {
                                                _pvf.bMove = true;
                                                // The snapped touch is the house drag anchor. The
                                                // Move handler shifts the section by the finger's
                                                // distance from it.
                                                _pvf.movePoint = new Point(pt);
                                                _pvf.nSelectIndex = -1;
                                                // A later section whose handle also covers the touch
                                                // replaces this index.
                                                _pvf.nMoveIndex = nCount;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }



                        }


                        // House midpoint hit test. A match splits the segment by inserting the
                        // midpoint.
                        if (!_pvf.bSelect && _pvf.housePoints != null && _pvf.housePoints.Count > 1 && _pvf.houseMidPoints != null && _pvf.houseMidPoints.Count > 1 && _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                        {
                            // The house midpoint test needs at least two house midpoints, and it
                            // runs only in house edit mode when no vertex was hit.
                            Point ptT = new Point();
                            for (int nCount = 0; nCount < _pvf.houseMidPoints.Count; nCount++)
                            {
                                int nMIndex = -1;
                                float fFingerSize = 30;
                                if (ProPresenter.App.Settings.Scale1) fFingerSize = 25;
                                if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4) fFingerSize = 20;

                                Point ptM = _pvf.houseMidPoints[nCount];
                                if (ptM.X >= pt.X - fFingerSize && ptM.X <= pt.X + fFingerSize
                                    && ptM.Y >= pt.Y - fFingerSize && ptM.Y <= pt.Y + fFingerSize)
                                {
                                    _pvf.bSelect = true;
                                    ptT = ptM;

                                    if (_pvf.housePoints.Count > 1)
                                    {
                                        for (int nC = 0; nC < _pvf.housePoints.Count - 1; nC++)
                                        {
                                            Point pt2M1 = _pvf.housePoints[nC];
                                            Point pt2M2 = _pvf.housePoints[nC + 1];

                                            // Integer midpoint of a consecutive pair, matching how
                                            // houseMidPoints is built. For example, (10,10) and
                                            // (131,10) give (70,10).
                                            Point pt2M = new Point((pt2M1.X + pt2M2.X) / 2, (pt2M1.Y + pt2M2.Y) / 2);

                                            if (ptM.X == pt2M.X && ptM.Y == pt2M.Y)
                                            {
                                                nMIndex = nC + 1;
                                                break;
                                            }
                                        }
                                    }




                                }



                                if (nMIndex != -1)
                                {
                                    _pvf.nSelectIndex = nMIndex;
                                    // The midpoint is inserted between the two ends, splitting
                                    // that edge into two. The new vertex is selected for the rest
                                    // of the gesture.
                                    _pvf.housePoints.Insert(nMIndex, ptM);
                                    break;

                                }

                            }

                            // Closing-edge midpoint for houses: the matched end point is
                            // duplicated right after itself and becomes the selection.
                            if (ProPresenter.App.Settings.CloseShape && _pvf.nSelectIndex == -1 && _pvf.bSelect && ptT != null)
                            {
                                if (_pvf.Hpa != null && _pvf.Hpa.Count > 0)
                                {
                                    for (int nCount = 0; nCount < _pvf.Hpa.Count; nCount++)
                                    {
                                        for (int nC = 1; nC < _pvf.Hpa[nCount].Points.Count; nC++)
                                        {
                                            Point pt1MR = _pvf.Hpa[nCount].Points[0];
                                            Point pt2MR = _pvf.Hpa[nCount].Points[nC];
                                            // The midpoint of an edge from a house section's first
                                            // point to one of its later points.
                                            Point ptMR = new Point((pt1MR.X + pt2MR.X) / 2, (pt1MR.Y + pt2MR.Y) / 2);

                                            if (ptT.X == ptMR.X && ptT.Y == ptMR.Y)
                                            {
                                                for (int nO = 1; nO < _pvf.housePoints.Count; nO++)
                                                {
                                                    Point ptOI = _pvf.housePoints[nO];
                                                    if (pt2MR.X == ptOI.X && pt2MR.Y == ptOI.Y)
                                                    {
                                                        nO++;
                                                        _pvf.nSelectIndex = nO;
                                                        // The same object is inserted right after its first
                                                        // later match in housePoints, and the new index
                                                        // becomes the selection.
                                                        _pvf.housePoints.Insert(nO, ptOI);
                                                        break;
                                                    }

                                                }



                                            }


                                        }
                                        // Only one house insert per tap.
                                        if (_pvf.nSelectIndex != -1)
                                        {
                                            break;
                                        }
                                    }

                                }


                            }
                        }




                        // Mode 3 appends the tap only when nothing was hit and the point lies
                        // inside child 0.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINE)
                        {
                            // The house point is added only when it lies strictly inside child 0
                            // after snapping.
                            if (pt.X > 0 && pt.Y > 0 && pt.X < this.GetChildAt(0).Width && pt.Y < this.GetChildAt(0).Height)
                            {
                                _pvf.housePoints.Add(pt);
                                // The new house vertex's index is recorded, while bSelect stays
                                // false.
                                _pvf.nSelectIndex = _pvf.housePoints.Count - 1;
                            }
                        }



                        if (_pvf.housePolygon == null)
                        {
                            // The house overlay is made on the first house tap, with the live
                            // housePoints list.
                            _pvf.housePolygon = new HouseLinePolygon(_context, _pvf.housePoints, this, _pvf);

                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                if (_pvf.housePolygon != null)
                                {
                                    // The house overlay is placed with the same zoom rule. For
                                    // example, with nDisplayWidth 600 and scale 1.5, nPolyW is 600
                                    // + 300*1.5 = 1050 and the X shift is 1050 - 900 = 150.
                                    float fScaleF = ((HVScrollView)_pvf.View).GetScaleFactor();
                                    int nPolyW = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f) * fScaleF);
                                    int nPolyH = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f) * fScaleF);
                                    int nPolyWO = nPolyW - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f));
                                    int nPolyHO = nPolyH - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f));

                                    if (fScaleF > 1)
                                    {
                                        _pvf.housePolygon.SetX(_pvf.nViewXOffset + nPolyWO);
                                        _pvf.housePolygon.SetY(_pvf.nViewYOffset + nPolyHO);
                                    }
                                    else
                                    {
                                        _pvf.housePolygon.SetX(_pvf.nViewXOffset);
                                        _pvf.housePolygon.SetY(_pvf.nViewYOffset);
                                    }
                                    _pvf.housePolygon.Invalidate();
                                }

                            });
                        }
                        else
                        {
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                // Later house taps only redraw the existing overlay.
                                _pvf.housePolygon.Invalidate();
                            });
                        }
                    }

                    // Paver areas. Mode 9 adds points, and mode 10 edits them.
                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.PAVER || _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT))
                    {

                        // Paver lists are created lazily, as for the other line layers.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.PAVER || _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT) && _pvf.paverPoints == null) _pvf.paverPoints = new List<Point>();
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.PAVER || _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT) && _pvf.paverPoints != null && _pvf.paverPoints.Count > 0 && _pvf.Vpa == null) _pvf.Vpa = new List<PointArray>();

                        // Splits paverPoints into Vpa sections at each (-1,-1) terminator.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.PAVER || _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT) && _pvf.paverPoints != null && _pvf.paverPoints.Count > 1 && _pvf.Vpa != null)        // read in all points for shapes
                        {
                            // Vpa is rebuilt on every paver Down, in the same way as Ppa and Hpa.
                            _pvf.Vpa.Clear();
                            PointArray intPointArray = new PointArray();
                            for (int nCount = 0; nCount < _pvf.paverPoints.Count; nCount++)
                            {
                                if (_pvf.paverPoints[nCount].X == -1 && _pvf.paverPoints[nCount].Y == -1)          // end of section 
                                {
                                    if (nCount < _pvf.paverPoints.Count - 1)          // more to read
                                    {
                                        PointArray newPointArray = new PointArray();
                                        // Copy of the finished paver section, made before the
                                        // collecting list is cleared.
                                        for (int nPCount = 0; nPCount < intPointArray.Points.Count; nPCount++) newPointArray.Points.Add(intPointArray.Points[nPCount]);
                                        _pvf.Vpa.Add(newPointArray);
                                        intPointArray.Points.RemoveRange(0, intPointArray.Points.Count);

                                        continue;
                                    }
                                }
                                // Points with a -1 coordinate are left out of paver sections.
                                if (_pvf.paverPoints[nCount].X != -1 && _pvf.paverPoints[nCount].Y != -1) intPointArray.Points.Add(_pvf.paverPoints[nCount]);

                                if (nCount == _pvf.paverPoints.Count - 1)               // end of points
                                {
                                    // The last paver section is added without a copy on the final
                                    // index.
                                    _pvf.Vpa.Add(intPointArray);
                                }

                            }
                        }


                        PointF ptF = new PointF(pt.X, pt.Y);
                        float fXSnap = 6;
                        float fYSnap = 6;
                        // Snap3 makes the grid 24. For example, 30 % 24 is 6, which is below 12,
                        // so 30 becomes 24. 36 % 24 is 12, which is not below 12, so 36 becomes
                        // 48.
                        if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                        else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                        // Same grid snap as above.
                        if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                        if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                        // The snapped paver point is used for every later test and add.
                        pt.X = (int)ptF.X;
                        pt.Y = (int)ptF.Y;



                        // Clearing the shared selection here also drops any selection left from
                        // another layer.
                        _pvf.bSelect = false;
                        _pvf.nSelectIndex = -1;

                        // Vertex hit test for pavers. The first paver point inside the box wins.
                        if (_pvf.paverPoints.Count > 1)
                        {
                            float fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 25;
                            if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4) fFingerSize = 20;



                            Point ptT = new Point();
                            for (int nCount = 0; nCount < _pvf.paverPoints.Count; nCount++)
                            {
                                ptT = _pvf.paverPoints[nCount];
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                if (ptT.X >= pt.X - fFingerSize && ptT.X <= pt.X + fFingerSize
                                    && ptT.Y >= pt.Y - fFingerSize && ptT.Y <= pt.Y + fFingerSize)
                                {
                                    _pvf.bSelect = true;
                                    _pvf.nSelectIndex = nCount;

                                    break;

                                }
                            }

                        }




                        // Paver drag state is reset on each paver Down.
                        _pvf.bMove = false;

                        if (_pvf.movePoint == null) _pvf.movePoint = new Point();
                        _pvf.movePoint.X = -1;
                        _pvf.movePoint.Y = -1;
                        _pvf.nMoveIndex = -1;


                        // Whole-shape handle for paver sections, 70 px up and left of each
                        // section's first point.
                        if (_pvf.paverPoints.Count > 1 && _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                        {
                            // Paver handle sizes: 40, 30 with Scale1, 50 with Scale3 and 55 with
                            // Scale4.
                            float fFingerSize = 40;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale3) fFingerSize = 50;
                            if (ProPresenter.App.Settings.Scale4) fFingerSize = 55;

                            // The fragment builds the paver sections with closing turned off when
                            // Vpa is missing.
                            if (_pvf.Vpa == null) _pvf.BuildPaverArray(false);

                            if (_pvf.Vpa != null && _pvf.Vpa.Count > 0)
                            {
                                for (int nCount = 0; nCount < _pvf.Vpa.Count; nCount++)
                                {
                                    for (int nPCount = 0; nPCount < _pvf.Vpa[nCount].Points.Count; nPCount++)
                                    {
                                        if (nPCount == 0 && _pvf.Vpa[nCount].Points[nPCount].X != -1 && _pvf.Vpa[nCount].Points[nPCount].Y != -1)
                                        {
                                            PointF fptPP = new PointF(_pvf.Vpa[nCount].Points[nPCount]);
                                            // For example, a paver section starting at (90,90) has
                                            // its handle at (20,20). A handle closer than 70 px to
                                            // the top or left edge lies outside child 0, and a
                                            // touch there snaps toward zero, so it may not be
                                            // reachable.
                                            fptPP.X -= 70; fptPP.Y -= 70;

                                            if (fptPP.X >= pt.X - fFingerSize && fptPP.X <= pt.X + fFingerSize
                                                && fptPP.Y >= pt.Y - fFingerSize && fptPP.Y <= pt.Y + fFingerSize)
                                            {
                                                _pvf.bMove = true;
                                                // The paver drag starts from the snapped touch.
                                                _pvf.movePoint = new Point(pt);
                                                _pvf.nSelectIndex = -1;
                                                // As in the other layers, a later section whose
                                                // handle overlaps the touch overrides this index.
                                                _pvf.nMoveIndex = nCount;

                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }


                        // Paver midpoint hit test. A match splits the segment.
                        if (!_pvf.bSelect && _pvf.paverPoints != null && _pvf.paverPoints.Count > 1 && _pvf.paverMidPoints != null && _pvf.paverMidPoints.Count > 1 && _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                        {
                            // The paver midpoint test needs at least two paver midpoints, and it
                            // runs only in paver edit mode when no vertex was hit.
                            Point ptT = new Point();
                            for (int nCount = 0; nCount < _pvf.paverMidPoints.Count; nCount++)
                            {
                                int nMIndex = -1;
                                float fFingerSize = 30;
                                if (ProPresenter.App.Settings.Scale1) fFingerSize = 25;
                                if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4) fFingerSize = 20;

                                Point ptM = _pvf.paverMidPoints[nCount];
                                if (ptM.X >= pt.X - fFingerSize && ptM.X <= pt.X + fFingerSize
                                    && ptM.Y >= pt.Y - fFingerSize && ptM.Y <= pt.Y + fFingerSize)
                                {
                                    _pvf.bSelect = true;
                                    ptT = ptM;

                                    if (_pvf.paverPoints.Count > 1)
                                    {
                                        for (int nC = 0; nC < _pvf.paverPoints.Count - 1; nC++)
                                        {
                                            Point pt2M1 = _pvf.paverPoints[nC];
                                            Point pt2M2 = _pvf.paverPoints[nC + 1];

                                            // Integer midpoint, compared exactly with the stored
                                            // paver midpoint.
                                            Point pt2M = new Point((pt2M1.X + pt2M2.X) / 2, (pt2M1.Y + pt2M2.Y) / 2);

                                            if (ptM.X == pt2M.X && ptM.Y == pt2M.Y)
                                            {
                                                nMIndex = nC + 1;
                                                break;
                                            }
                                        }
                                    }



                                }

                                if (nMIndex != -1)
                                {
                                    _pvf.nSelectIndex = nMIndex;
                                    // The paver edge is split at the matched midpoint, and the new
                                    // vertex is selected.
                                    _pvf.paverPoints.Insert(nMIndex, ptM);
                                    break;

                                }

                            }

                            // Unlike the property and house branches, this closing-edge check does
                            // not depend on CloseShape.
                            if (_pvf.nSelectIndex == -1 && _pvf.bSelect && ptT != null)
                            {
                                if (_pvf.Vpa != null && _pvf.Vpa.Count > 0)
                                {
                                    for (int nCount = 0; nCount < _pvf.Vpa.Count; nCount++)
                                    {
                                        for (int nC = 1; nC < _pvf.Vpa[nCount].Points.Count; nC++)
                                        {
                                            Point pt1MR = _pvf.Vpa[nCount].Points[0];
                                            Point pt2MR = _pvf.Vpa[nCount].Points[nC];
                                            // Midpoint of an edge from a paver section's first
                                            // point to a later point in that section.
                                            Point ptMR = new Point((pt1MR.X + pt2MR.X) / 2, (pt1MR.Y + pt2MR.Y) / 2);

                                            if (ptT.X == ptMR.X && ptT.Y == ptMR.Y)
                                            {
                                                for (int nO = 1; nO < _pvf.paverPoints.Count; nO++)
                                                {
                                                    Point ptOI = _pvf.paverPoints[nO];
                                                    if (pt2MR.X == ptOI.X && pt2MR.Y == ptOI.Y)
                                                    {
                                                        // The matched paver end point is duplicated right
                                                        // after its first later match in paverPoints.
                                                        nO++;
                                                        _pvf.nSelectIndex = nO;
                                                        _pvf.paverPoints.Insert(nO, ptOI);
                                                        break;
                                                    }

                                                }



                                            }


                                        }
                                        // Stops at the first paver section that produced an
                                        // insert.
                                        if (_pvf.nSelectIndex != -1)
                                        {
                                            break;
                                        }
                                    }

                                }


                            }
                        }



                        // Mode 9 appends the tap only when nothing was hit and the point lies
                        // inside child 0.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.PAVER)
                        {
                            // The paver point is added only strictly inside child 0.
                            if (pt.X > 0 && pt.Y > 0 && pt.X < this.GetChildAt(0).Width && pt.Y < this.GetChildAt(0).Height)
                            {
                                // The snapped point is appended at the end, so it joins the last
                                // paver section. A terminator at the end of the list would put it
                                // into a new section.
                                _pvf.paverPoints.Add(pt);
                                _pvf.nSelectIndex = _pvf.paverPoints.Count - 1;
                            }
                        }




                        if (_pvf.paverPolygon == null)
                        {
                            // The paver overlay is made on the first paver tap.
                            _pvf.paverPolygon = new PaverLinePolygon(_context, _pvf.paverPoints, this, _pvf);

                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                if (_pvf.paverPolygon != null)
                                {
                                    // The paver overlay is placed with the zoom rule. With a scale
                                    // of exactly 1, nPolyWO is 0, and the else branch gives the
                                    // same position.
                                    float fScaleF = ((HVScrollView)_pvf.View).GetScaleFactor();
                                    int nPolyW = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f) * fScaleF);
                                    int nPolyH = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f) * fScaleF);
                                    int nPolyWO = nPolyW - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f));
                                    int nPolyHO = nPolyH - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f));

                                    if (fScaleF > 1)
                                    {
                                        _pvf.paverPolygon.SetX(_pvf.nViewXOffset + nPolyWO);
                                        _pvf.paverPolygon.SetY(_pvf.nViewYOffset + nPolyHO);
                                    }
                                    else
                                    {
                                        _pvf.paverPolygon.SetX(_pvf.nViewXOffset);
                                        _pvf.paverPolygon.SetY(_pvf.nViewYOffset);
                                    }
                                    _pvf.paverPolygon.Invalidate();
                                }

                            });
                        }
                        else
                        {
                            // Later paver taps only redraw the overlay.
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.paverPolygon.Invalidate();
                            });
                        }

                    }



                    // Edging. Mode 7 adds points, and mode 8 edits them. Edging has no midpoint
                    // splitting here.
                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.EDGING || _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT))
                    {

                        // Edging lists are created lazily. Edging has no midpoint list in this
                        // handler.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.EDGING || _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT) && _pvf.edgingPoints == null) _pvf.edgingPoints = new List<Point>();
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.EDGING || _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT) && _pvf.edgingPoints != null && _pvf.edgingPoints.Count > 0 && _pvf.Epa == null) _pvf.Epa = new List<PointArray>();

                        // Splits edgingPoints into Epa sections at each (-1,-1) terminator.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.EDGING || _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT) && _pvf.edgingPoints != null && _pvf.edgingPoints.Count > 1 && _pvf.Epa != null)        // read in all points for shapes
                        {
                            // Epa is rebuilt on every edging Down from edgingPoints.
                            _pvf.Epa.Clear();
                            PointArray intPointArray = new PointArray();
                            for (int nCount = 0; nCount < _pvf.edgingPoints.Count; nCount++)
                            {
                                if (_pvf.edgingPoints[nCount].X == -1 && _pvf.edgingPoints[nCount].Y == -1)          // end of section 
                                {
                                    if (nCount < _pvf.edgingPoints.Count - 1)          // more to read
                                    {
                                        PointArray newPointArray = new PointArray();
                                        // Copy of the finished edging section.
                                        for (int nPCount = 0; nPCount < intPointArray.Points.Count; nPCount++) newPointArray.Points.Add(intPointArray.Points[nPCount]);
                                        _pvf.Epa.Add(newPointArray);
                                        intPointArray.Points.RemoveRange(0, intPointArray.Points.Count);

                                        continue;
                                    }
                                }
                                // Edging points with a -1 coordinate are left out of sections.
                                if (_pvf.edgingPoints[nCount].X != -1 && _pvf.edgingPoints[nCount].Y != -1) intPointArray.Points.Add(_pvf.edgingPoints[nCount]);

                                if (nCount == _pvf.edgingPoints.Count - 1)               // end of points
                                {
                                    // The last edging section is stored on the final index.
                                    _pvf.Epa.Add(intPointArray);
                                }

                            }
                        }


                        // Edging taps are snapped with the same grid, so vertices from every layer
                        // fall on shared grid lines.
                        PointF ptF = new PointF(pt.X, pt.Y);
                        float fXSnap = 6;
                        float fYSnap = 6;
                        if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                        else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                        // For example, with the 6 px grid, X 27 gives 27 % 6 = 3, which is not
                        // below 3, so it rounds up to 30.
                        if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                        if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                        pt.X = (int)ptF.X;
                        pt.Y = (int)ptF.Y;



                        // Resets the shared selection before the edging hit test.
                        _pvf.bSelect = false;
                        _pvf.nSelectIndex = -1;

                        // With fewer than two edging points, nothing is selected by a tap.
                        if (_pvf.edgingPoints.Count > 1)
                        {
                            float fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 25;
                            if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4) fFingerSize = 20;



                            Point ptT = new Point();
                            for (int nCount = 0; nCount < _pvf.edgingPoints.Count; nCount++)
                            {
                                ptT = _pvf.edgingPoints[nCount];
                                // Terminators are skipped, so a tap near (-1,-1) never selects
                                // one.
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                if (ptT.X >= pt.X - fFingerSize && ptT.X <= pt.X + fFingerSize
                                    && ptT.Y >= pt.Y - fFingerSize && ptT.Y <= pt.Y + fFingerSize)
                                {
                                    _pvf.bSelect = true;
                                    _pvf.nSelectIndex = nCount;

                                    break;
                                }
                            }

                        }



                        // Edging drag state is reset on each edging Down.
                        _pvf.bMove = false;

                        if (_pvf.movePoint == null) _pvf.movePoint = new Point();
                        _pvf.movePoint.X = -1;
                        _pvf.movePoint.Y = -1;
                        _pvf.nMoveIndex = -1;


                        // Whole-shape handle for edging sections. Epa is rebuilt with
                        // BuildEdgeArray, which takes no CloseShape argument.
                        if (_pvf.edgingPoints.Count > 1 && _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                        {
                            // Edging handle sizes: 40, 30 with Scale1, 50 with Scale3 and 55 with
                            // Scale4.
                            float fFingerSize = 40;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale3) fFingerSize = 50;
                            if (ProPresenter.App.Settings.Scale4) fFingerSize = 55;

                            if (_pvf.Epa == null) _pvf.BuildEdgeArray();

                            if (_pvf.Epa != null && _pvf.Epa.Count > 0)
                            {
                                for (int nCount = 0; nCount < _pvf.Epa.Count; nCount++)
                                {
                                    for (int nPCount = 0; nPCount < _pvf.Epa[nCount].Points.Count; nPCount++)
                                    {
                                        if (nPCount == 0 && _pvf.Epa[nCount].Points[nPCount].X != -1 && _pvf.Epa[nCount].Points[nPCount].Y != -1)
                                        {
                                            PointF fptPP = new PointF(_pvf.Epa[nCount].Points[nPCount]);
                                            // For example, an edging section starting at (400,300)
                                            // has its handle at (330,230).
                                            fptPP.X -= 70; fptPP.Y -= 70;

                                            if (fptPP.X >= pt.X - fFingerSize && fptPP.X <= pt.X + fFingerSize
                                                && fptPP.Y >= pt.Y - fFingerSize && fptPP.Y <= pt.Y + fFingerSize)
                                            {
                                                _pvf.bMove = true;
                                                // The snapped touch anchors the edging section drag.
                                                _pvf.movePoint = new Point(pt);
                                                _pvf.nSelectIndex = -1;
                                                _pvf.nMoveIndex = nCount;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }

                        }




                        // Mode 7 appends the tap only when nothing was hit and the point lies
                        // inside child 0.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.EDGING)
                        {
                            // Since edging has no midpoint step, in edit mode a tap that hits no
                            // vertex leaves bSelect false. The later drag then does nothing.
                            if (pt.X > 0 && pt.Y > 0 && pt.X < this.GetChildAt(0).Width && pt.Y < this.GetChildAt(0).Height)
                            {
                                // The edging point is appended to the end of edgingPoints.
                                _pvf.edgingPoints.Add(pt);
                                _pvf.nSelectIndex = _pvf.edgingPoints.Count - 1;
                            }
                        }



                        if (_pvf.edgingPolygon == null)
                        {
                            // The edging overlay is made on the first edging tap.
                            _pvf.edgingPolygon = new EdgingLinePolygon(_context, _pvf.edgingPoints, this, _pvf);

                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                if (_pvf.edgingPolygon != null)
                                {
                                    // The edging overlay is placed with the same zoom and offset
                                    // rule.
                                    float fScaleF = ((HVScrollView)_pvf.View).GetScaleFactor();
                                    int nPolyW = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f) * fScaleF);
                                    int nPolyH = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f) * fScaleF);
                                    int nPolyWO = nPolyW - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f));
                                    int nPolyHO = nPolyH - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f));

                                    if (fScaleF > 1)
                                    {
                                        _pvf.edgingPolygon.SetX(_pvf.nViewXOffset + nPolyWO);
                                        _pvf.edgingPolygon.SetY(_pvf.nViewYOffset + nPolyHO);
                                    }
                                    else
                                    {
                                        _pvf.edgingPolygon.SetX(_pvf.nViewXOffset);
                                        _pvf.edgingPolygon.SetY(_pvf.nViewYOffset);
                                    }
                                    _pvf.edgingPolygon.Invalidate();
                                }

                            });
                        }
                        else
                        {
                            // Later edging taps only redraw.
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.edgingPolygon.Invalidate();
                            });
                        }

                    }




                    // Plant symbols. Mode 5 places symbols, and mode 6 edits them. plantArray
                    // keeps six parallel lists: Points, Type, Name, ObjectID, ColorID and
                    // SymbolID. Every add, remove or insert must touch all six at the same index,
                    // or the attributes drift onto the wrong symbols.
                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.PLANT || _pvf.nDrawMode == (int)Constants.DrawModes.PLANTEDIT))
                    {

                        // The plant store is created on first use. Unlike the line layers, it
                        // keeps no terminators, sections or midpoints.
                        if ((_pvf.nDrawMode == (int)Constants.DrawModes.PLANT || _pvf.nDrawMode == (int)Constants.DrawModes.PLANTEDIT) && _pvf.plantArray == null)
                        {
                            _pvf.plantArray = new PlantPointArray();
                        }

                        // Plant taps are snapped to the same grid before hit-testing and adding.
                        PointF ptF = new PointF(pt.X, pt.Y);
                        float fXSnap = 6;
                        float fYSnap = 6;
                        if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                        else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                        if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                        if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                        pt.X = (int)ptF.X;
                        pt.Y = (int)ptF.Y;



                        // The shared selection is cleared before the plant hit test.
                        _pvf.bSelect = false;
                        _pvf.nSelectIndex = -1;

                        // The plant test needs only one symbol, so a lone symbol can be selected.
                        // The line layers need at least two points.
                        if (_pvf.plantArray.Points != null && _pvf.plantArray.Points.Count > 0)
                        {
                            // The plant hit box uses the vertex sizes: 30, 25 with Scale1, and 20
                            // with Scale3 or Scale4.
                            float fFingerSize = 30;
                            if (ProPresenter.App.Settings.Scale1) fFingerSize = 25;
                            if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4) fFingerSize = 20;


                            // The loop does not break on a hit, so when symbols overlap the last
                            // matching one wins. That symbol's attributes are copied into the
                            // current-selection fields.
                            for (int nCount = 0; nCount < _pvf.plantArray.Points.Count; nCount++)
                            {
                                // Every list is read at nCount, so all six lists must be at least
                                // as long as Points, or the read throws
                                // ArgumentOutOfRangeException.
                                Point ptT = _pvf.plantArray.Points[nCount];
                                int nDrawT = _pvf.plantArray.Type[nCount];
                                string sNameT = _pvf.plantArray.Name[nCount];
                                int nObjIDT = _pvf.plantArray.ObjectID[nCount];
                                int nCIDT = _pvf.plantArray.ColorID[nCount];
                                int nSIDT = _pvf.plantArray.SymbolID[nCount];



                                // For example, a symbol at (300,300) with a box of 30 is hit by a
                                // snapped touch anywhere from (270,270) to (330,330).
                                if (ptT.X >= pt.X - fFingerSize && ptT.X <= pt.X + fFingerSize
                                    && ptT.Y >= pt.Y - fFingerSize && ptT.Y <= pt.Y + fFingerSize)
                                {
                                    _pvf.bSelect = true;
                                    _pvf.nSelectIndex = nCount;
                                    // The stored attributes are what a later drag reinserts, so a
                                    // dragged symbol keeps its own type, name and IDs rather than
                                    // the current settings.
                                    _pvf.nDrawType = nDrawT;
                                    _pvf.sCurName = sNameT;
                                    _pvf.nCurObjectID = nObjIDT;
                                    _pvf.nColorID = nCIDT;
                                    _pvf.nCurSymbolID = nSIDT;
                                }

                            }

                        }

                        // A new symbol takes its attributes from the current app settings, and
                        // those settings also become the current selection.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.PLANT)
                        {
                            // A symbol is placed only strictly inside child 0.
                            if (pt.X > 0 && pt.Y > 0 && pt.X < this.GetChildAt(0).Width && pt.Y < this.GetChildAt(0).Height)
                            {
                                _pvf.plantArray.Points.Add(pt);
                                _pvf.plantArray.Type.Add(ProPresenter.App.Settings.DrawType);
                                _pvf.plantArray.Name.Add(ProPresenter.App.Settings.CurrentName);
                                _pvf.plantArray.ObjectID.Add(ProPresenter.App.Settings.CurrentID);
                                _pvf.plantArray.ColorID.Add(ProPresenter.App.Settings.ColorID);
                                _pvf.plantArray.SymbolID.Add(ProPresenter.App.Settings.CurrentSymbolID);

                                _pvf.nSelectIndex = _pvf.plantArray.Points.Count - 1;
                                _pvf.nDrawType = ProPresenter.App.Settings.DrawType;
                                _pvf.sCurName = ProPresenter.App.Settings.CurrentName;
                                _pvf.nCurObjectID = ProPresenter.App.Settings.CurrentID;
                                _pvf.nColorID = ProPresenter.App.Settings.ColorID;
                                _pvf.nCurSymbolID = ProPresenter.App.Settings.CurrentSymbolID;

                                // Adding a symbol marks the plan dirty at once. The line layers
                                // are marked dirty on lift instead.
                                _pvf.bIsDirty = true;
                            }
                        }





                        // The symbol array is created before the plant polygon because the polygon
                        // takes it in its constructor.
                        if (_pvf.plantPolygon == null)
                        {
                            // The symbol store is created only when missing, and the overlay takes
                            // it in its constructor.
                            if (_pvf.symbolArray == null) _pvf.symbolArray = new PlantSymbolArray();
                            // The plant overlay gets both the placed-symbol store and the symbol
                            // store.
                            _pvf.plantPolygon = new PlantLayerPolygon(_context, _pvf.plantArray, _pvf.symbolArray, this, _pvf);

                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                if (_pvf.plantPolygon != null)
                                {
                                    // The plant overlay is placed with the same zoom and offset
                                    // rule as the line overlays.
                                    float fScaleF = ((HVScrollView)_pvf.View).GetScaleFactor();
                                    int nPolyW = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f) * fScaleF);
                                    int nPolyH = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f) * fScaleF);
                                    int nPolyWO = nPolyW - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * 0.5f));
                                    int nPolyHO = nPolyH - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * 0.5f));

                                    if (fScaleF > 1)
                                    {
                                        _pvf.plantPolygon.SetX(_pvf.nViewXOffset + nPolyWO);
                                        _pvf.plantPolygon.SetY(_pvf.nViewYOffset + nPolyHO);
                                    }
                                    else
                                    {
                                        _pvf.plantPolygon.SetX(_pvf.nViewXOffset);
                                        _pvf.plantPolygon.SetY(_pvf.nViewYOffset);
                                    }
                                    _pvf.plantPolygon.Invalidate();
                                }
                            });
                        }
                        else
                        {
                            // Here the symbol array is pushed and the view redrawn directly,
                            // without RunOnUiThread.
                            _pvf.plantPolygon.AddPointArray(_pvf.plantArray);
                            _pvf.plantPolygon.Invalidate();
                        }



                    }

                    break;

                case MotionEventActions.Move:

                    // The whole-section drag for property lines needs Ppa, which an earlier Down
                    // creates.
                    if (_pvf.bPatternMode && ptrcount < 2 && _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT && _pvf.Ppa != null)
                    {
                        if (_pvf.bMove && _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT && _pvf.propertyPoints != null && _pvf.propertyPoints.Count > 0 && _pvf.movePoint.X != -1
                            && _pvf.movePoint.Y != -1 && _pvf.propertyPolygon != null)
                        {
                            // pt is not snapped here, so the section follows the raw finger
                            // position.
                            Point ptC = new Point(pt.X, pt.Y);



                            // Delta from the anchor. For example, anchor (100,100) and finger
                            // (110,95) give fx 10 and fy -5.
                            float fx = ptC.X + -_pvf.movePoint.X;
                            float fy = ptC.Y + -_pvf.movePoint.Y;

                            // Every point in the layer is tested, not only the dragged section. If
                            // any shifted point would leave child 0, the step is skipped.
                            bool bMoved = true;
                            for (int nCount = 0; nCount < _pvf.propertyPoints.Count; nCount++)
                            {
                                // A copy is shifted for the test, so the stored points are
                                // unchanged when the move is refused.
                                Point ptT = new Point(_pvf.propertyPoints[nCount]);
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                ptT.X += (int)fx;
                                ptT.Y += (int)fy;
                                // The bounds are inclusive here (0 and the child's full size are
                                // allowed), unlike the strict bounds used when a point is added.
                                if (!(ptT.X >= 0 && ptT.Y >= 0 && ptT.X <= this.GetChildAt(0).Width && ptT.Y <= this.GetChildAt(0).Height)) bMoved = false;
                            }
                            // When the move is refused, movePoint is not advanced. The next Move
                            // measures from the old anchor again, and the whole delta applies once
                            // the finger comes back in range.
                            if (bMoved && _pvf.nMoveIndex != -1 && _pvf.Ppa.Count > 0 && _pvf.nMoveIndex < _pvf.Ppa.Count)
                            {
                                _pvf.bIsDirty = true;
                                for (int nCount = 0; nCount < _pvf.Ppa[_pvf.nMoveIndex].Points.Count; nCount++)
                                {
                                    Point ptT = _pvf.Ppa[_pvf.nMoveIndex].Points[nCount];
                                    // Terminators are skipped. A point that appears earlier in the
                                    // section (compared with ==) is also skipped, so a point
                                    // listed twice is shifted only once.
                                    if ((ptT.X == -1 && ptT.Y == -1) || _pvf.Ppa[_pvf.nMoveIndex].Points.FindIndex(p => p == ptT) < nCount) continue;
                                    if (fx != 0 || fy != 0)
                                    {
                                        // ptPP is the Point object held in the section, so
                                        // shifting it changes that object directly.
                                        Point ptPP = _pvf.Ppa[_pvf.nMoveIndex].Points[nCount];
                                        ptPP.X += (int)fx;
                                        ptPP.Y += (int)fy;


                                        PointF ptFP = new PointF(ptPP.X, ptPP.Y);
                                        float fXSnap = 0.5f;
                                        float fYSnap = 0.5f;
                                        // The coordinates are whole numbers, so X % 0.5 is 0,
                                        // which is below 0.25. For example, 37 stays 37.
                                        if (ptFP.X % fXSnap < (fXSnap / 2)) ptFP.X = ptFP.X - ptFP.X % fXSnap; else ptFP.X = ptFP.X + (fXSnap - ptFP.X % fXSnap);
                                        if (ptFP.Y % fYSnap < (fYSnap / 2)) ptFP.Y = ptFP.Y - ptFP.Y % fYSnap; else ptFP.Y = ptFP.Y + (fYSnap - ptFP.Y % fYSnap);

                                        ptPP.X = (int)ptFP.X;
                                        ptPP.Y = (int)ptFP.Y;

                                        for (int n = 0; n < _pvf.propertyPoints.Count; n++)
                                        {
                                            // Each flat-list entry that equals the section point
                                            // (by ==) is set to the shifted object, so entries
                                            // listed more than once follow it.
                                            if (_pvf.Ppa[_pvf.nMoveIndex].Points[nCount] == _pvf.propertyPoints[n])
                                            {
                                                _pvf.propertyPoints[n] = ptPP;
                                                // Writes each moved coordinate to the console
                                                // output.
                                                System.Console.WriteLine("moved X: {0}", ptPP.X);
                                                System.Console.WriteLine("moved Y: {0}", ptPP.Y);
                                            }
                                        }
                                    }

                                }

                                // The anchor moves by the applied delta, so the next delta is only
                                // the new movement. From (100,100), a shift of (10,-5) gives
                                // (110,95), and a next finger at (112,95) gives (2,0).
                                _pvf.movePoint.X += (int)fx;
                                _pvf.movePoint.Y += (int)fy;

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    // Redraws the property overlay after the section shift.
                                    _pvf.propertyPolygon.Invalidate();
                                });

                            }

                        }
                    }

                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT))
                    {
                        // In edit mode, a drag that did not start on a vertex or midpoint does
                        // nothing.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT) break;
                        // pt in this branch is still the raw touch, and it is snapped below only
                        // once the threshold is met.
                        if (_pvf.propertyPoints != null && _pvf.propertyPoints.Count > 0)
                        {
                            Point ptc = new Point(pt.X, pt.Y);
                            // Strict bounds: a drag that reaches an edge of child 0 stops editing
                            // until the finger comes back inside.
                            if (ptc.X > 0 && ptc.Y > 0 && ptc.X < this.GetChildAt(0).Width && ptc.Y < this.GetChildAt(0).Height && _pvf.propertyPoints.Count > 0)       // screen edge
                            {
                                // A new point is made only after the finger moves at least 3 px
                                // from the last point in the list. This keeps tiny jitters from
                                // creating points.
                                if (ptc.X <= _pvf.propertyPoints[_pvf.propertyPoints.Count - 1].X - 3
                                    || ptc.X >= _pvf.propertyPoints[_pvf.propertyPoints.Count - 1].X + 3
                                    || ptc.Y <= _pvf.propertyPoints[_pvf.propertyPoints.Count - 1].Y - 3
                                    || ptc.Y >= _pvf.propertyPoints[_pvf.propertyPoints.Count - 1].Y + 3)
                                {
                                    // With a selection, the selected vertex is removed here and
                                    // the snapped point is inserted at the same index below, which
                                    // replaces it in place. Without a selection, the last point is
                                    // replaced, so a drawing drag moves the newest vertex rather
                                    // than adding new ones.
                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0) _pvf.propertyPoints.RemoveAt(_pvf.nSelectIndex);
                                    else _pvf.propertyPoints.RemoveAt(_pvf.propertyPoints.Count - 1);

                                    // Marked dirty as soon as a point is replaced.
                                    _pvf.bIsDirty = true;

                                    PointF ptF = new PointF(ptc.X, ptc.Y);
                                    // The drag is snapped with the same grid as taps, so a dragged
                                    // vertex lands on the same grid lines.
                                    float fXSnap = 6;
                                    float fYSnap = 6;
                                    if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                                    else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                                    if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                                    if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                                    ptc.X = (int)ptF.X;
                                    ptc.Y = (int)ptF.Y;


                                    // nSelectIndex stays valid after the RemoveAt because the
                                    // insert puts the list back to its earlier length.
                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0)
                                    {
                                        // The snapped point goes back at the index it was removed
                                        // from, so the vertex order and the section boundaries
                                        // stay the same.
                                        _pvf.propertyPoints.Insert(_pvf.nSelectIndex, ptc);
                                    }
                                    else
                                    {
                                        _pvf.propertyPoints.Add(ptc);
                                        // In the append path the new last point is recorded as the
                                        // selection.
                                        _pvf.nSelectIndex = _pvf.propertyPoints.Count - 1;
                                    }

                                    // Pushes the changed list to the overlay before the midpoints
                                    // are rebuilt.
                                    _pvf.propertyPolygon.AddPoints(_pvf.propertyPoints);

                                    if (_pvf.propertyPoints.Count > 1)
                                    {
                                        if (_pvf.propertyMidPoints != null)
                                        {
                                            // The old list is emptied before it is dropped.
                                            // Anything else still holding it sees an empty list.
                                            _pvf.propertyMidPoints.RemoveRange(0, _pvf.propertyMidPoints.Count);
                                            _pvf.propertyMidPoints.Clear();
                                            _pvf.propertyMidPoints = null;
                                        }
                                        _pvf.propertyMidPoints = new List<Point>();

                                        // Midpoints are recomputed after every edit, and only for
                                        // segments longer than 100 px. For example, (0,0) to
                                        // (120,0) gets a midpoint at (60,0), while a 90 px segment
                                        // gets none. Segments that start at a terminator are
                                        // skipped.
                                        for (int nCount = 0; nCount < _pvf.propertyPoints.Count - 1; nCount++)
                                        {
                                            Point ptT = _pvf.propertyPoints[nCount];
                                            if (ptT.X == -1 && ptT.Y == -1) continue;

                                            Point ptT1 = _pvf.propertyPoints[nCount + 1];
                                            if (ptT1.X == -1 && ptT1.Y == -1) continue;
                                            float fDiffx = ptT.X - ptT1.X;
                                            float fDiffy = ptT.Y - ptT1.Y;

                                            // Euclidean length. (0,0) to (60,80) is exactly 100,
                                            // which is not above 100, so it gets no midpoint.
                                            // (0,0) to (72,96) is 120 and gets (36,48).
                                            float fDist = (float)System.Math.Sqrt(fDiffx * fDiffx + fDiffy * fDiffy);
                                            if (fDist > 100) _pvf.propertyMidPoints.Add(new Point((ptT.X + ptT1.X) / 2, (ptT.Y + ptT1.Y) / 2));

                                        }

                                        // Sections are rebuilt so shape handles and closing edges
                                        // follow the edited points.
                                        _pvf.BuildPropertyArray(ProPresenter.App.Settings.CloseShape);
                                    }


                                    // Redraws the property overlay after a vertex edit.
                                    _pvf.Activity.RunOnUiThread(() =>
                                    {
                                        _pvf.propertyPolygon.Invalidate();
                                    });

                                }
                            }
                        }
                    }



                    // Whole-section drag for house outlines. It needs Hpa from an earlier house
                    // Down.
                    if (_pvf.bPatternMode && ptrcount < 2 && _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT && _pvf.Hpa != null)
                    {

                        if (_pvf.bMove && _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT && _pvf.housePoints != null && _pvf.housePoints.Count > 0 && _pvf.movePoint.X != -1
                            && _pvf.movePoint.Y != -1 && _pvf.housePolygon != null)
                        {
                            Point ptC = new Point(pt.X, pt.Y);



                            // House drag delta. For example, anchor (200,200) and finger (190,230)
                            // give fx -10 and fy 30.
                            float fx = ptC.X + -_pvf.movePoint.X;
                            float fy = ptC.Y + -_pvf.movePoint.Y;

                            // All house points must stay within child 0 after the shift, or
                            // nothing moves in this event.
                            bool bMoved = true;
                            for (int nCount = 0; nCount < _pvf.housePoints.Count; nCount++)
                            {
                                Point ptT = new Point(_pvf.housePoints[nCount]);
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                ptT.X += (int)fx;
                                ptT.Y += (int)fy;
                                // Inclusive bounds, as in the property section drag.
                                if (!(ptT.X >= 0 && ptT.Y >= 0 && ptT.X <= this.GetChildAt(0).Width && ptT.Y <= this.GetChildAt(0).Height)) bMoved = false;
                            }
                            if (bMoved && _pvf.nMoveIndex != -1 && _pvf.Hpa.Count > 0 && _pvf.nMoveIndex < _pvf.Hpa.Count)
                            {
                                _pvf.bIsDirty = true;
                                for (int nCount = 0; nCount < _pvf.Hpa[_pvf.nMoveIndex].Points.Count; nCount++)
                                {
                                    Point ptT = _pvf.Hpa[_pvf.nMoveIndex].Points[nCount];
                                    // Terminators and repeat entries of the same point are
                                    // skipped, so each house point shifts once.
                                    if ((ptT.X == -1 && ptT.Y == -1) || _pvf.Hpa[_pvf.nMoveIndex].Points.FindIndex(p => p == ptT) < nCount) continue;
                                    if (fx != 0 || fy != 0)
                                    {
                                        // The Point object held in the house section is shifted
                                        // directly.
                                        Point ptPP = _pvf.Hpa[_pvf.nMoveIndex].Points[nCount];
                                        ptPP.X += (int)fx;
                                        ptPP.Y += (int)fy;


                                        PointF ptFP = new PointF(ptPP.X, ptPP.Y);
                                        float fXSnap = 0.5f;
                                        float fYSnap = 0.5f;
                                        if (ptFP.X % fXSnap < (fXSnap / 2)) ptFP.X = ptFP.X - ptFP.X % fXSnap; else ptFP.X = ptFP.X + (fXSnap - ptFP.X % fXSnap);
                                        if (ptFP.Y % fYSnap < (fYSnap / 2)) ptFP.Y = ptFP.Y - ptFP.Y % fYSnap; else ptFP.Y = ptFP.Y + (fYSnap - ptFP.Y % fYSnap);

                                        // The half-pixel snap leaves whole-number coordinates as
                                        // they are.
                                        ptPP.X = (int)ptFP.X;
                                        ptPP.Y = (int)ptFP.Y;

                                        for (int n = 0; n < _pvf.housePoints.Count; n++)
                                        {
                                            if (_pvf.Hpa[_pvf.nMoveIndex].Points[nCount] == _pvf.housePoints[n])
                                            {
                                                // House entries equal to the section point are set
                                                // to the shifted object.
                                                _pvf.housePoints[n] = ptPP;
                                                System.Console.WriteLine("moved X: {0}", ptPP.X);
                                                System.Console.WriteLine("moved Y: {0}", ptPP.Y);
                                            }
                                        }

                                    }

                                }

                                // The house anchor advances by the applied delta.
                                _pvf.movePoint.X += (int)fx;
                                _pvf.movePoint.Y += (int)fy;

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    // Redraws the house overlay after the section shift.
                                    _pvf.housePolygon.Invalidate();
                                });
                            }

                        }
                    }

                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINE || _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT))
                    {

                        // Drag editing of house vertices. This follows the same replace-at-index
                        // rule as property lines.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT) break;
                        // House vertex drag. It needs at least one house point.
                        if (_pvf.housePoints != null && _pvf.housePoints.Count > 0)
                        {
                            Point ptc = new Point(pt.X, pt.Y);
                            // A house drag edits only strictly inside child 0.
                            if (ptc.X > 0 && ptc.Y > 0 && ptc.X < this.GetChildAt(0).Width && ptc.Y < this.GetChildAt(0).Height && _pvf.housePoints.Count > 0)       // screen edge
                            {
                                // A 3 px movement threshold applies, measured against the last
                                // house point.
                                if (ptc.X <= _pvf.housePoints[_pvf.housePoints.Count - 1].X - 3
                                    || ptc.X >= _pvf.housePoints[_pvf.housePoints.Count - 1].X + 3
                                    || ptc.Y <= _pvf.housePoints[_pvf.housePoints.Count - 1].Y - 3
                                    || ptc.Y >= _pvf.housePoints[_pvf.housePoints.Count - 1].Y + 3)
                                {
                                    // The selected house vertex is removed and reinserted below at
                                    // the same index. Without a selection, the last house point is
                                    // replaced.
                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0) _pvf.housePoints.RemoveAt(_pvf.nSelectIndex);
                                    else _pvf.housePoints.RemoveAt(_pvf.housePoints.Count - 1);

                                    _pvf.bIsDirty = true;

                                    // The dragged house point is snapped to the grid.
                                    PointF ptF = new PointF(ptc.X, ptc.Y);
                                    float fXSnap = 6;
                                    float fYSnap = 6;
                                    if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                                    else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                                    if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                                    if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                                    ptc.X = (int)ptF.X;
                                    ptc.Y = (int)ptF.Y;


                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0)
                                    {
                                        // The house vertex goes back at its old index.
                                        _pvf.housePoints.Insert(_pvf.nSelectIndex, ptc);
                                    }
                                    else
                                    {
                                        _pvf.housePoints.Add(ptc);
                                        _pvf.nSelectIndex = _pvf.housePoints.Count - 1;
                                    }

                                    // Pushes housePoints to the house overlay.
                                    _pvf.housePolygon.AddPoints(_pvf.housePoints);

                                    if (_pvf.housePoints.Count > 1)
                                    {
                                        if (_pvf.houseMidPoints != null)
                                        {
                                            // The old house midpoint list is emptied and dropped
                                            // before it is rebuilt.
                                            _pvf.houseMidPoints.RemoveRange(0, _pvf.houseMidPoints.Count);
                                            _pvf.houseMidPoints.Clear();
                                            _pvf.houseMidPoints = null;
                                        }
                                        _pvf.houseMidPoints = new List<Point>();

                                        // House midpoints use the same rule as property midpoints:
                                        // only segments longer than 100 px get one.
                                        for (int nCount = 0; nCount < _pvf.housePoints.Count - 1; nCount++)
                                        {
                                            Point ptT = _pvf.housePoints[nCount];
                                            if (ptT.X == -1 && ptT.Y == -1) continue;

                                            Point ptT1 = _pvf.housePoints[nCount + 1];
                                            if (ptT1.X == -1 && ptT1.Y == -1) continue;
                                            float fDiffx = ptT.X - ptT1.X;
                                            float fDiffy = ptT.Y - ptT1.Y;

                                            float fDist = (float)System.Math.Sqrt(fDiffx * fDiffx + fDiffy * fDiffy);
                                            // For example, house points (0,0) and (0,150) give a
                                            // length of 150 and a midpoint at (0,75).
                                            if (fDist > 100) _pvf.houseMidPoints.Add(new Point((ptT.X + ptT1.X) / 2, (ptT.Y + ptT1.Y) / 2));

                                        }


                                        // House sections are rebuilt with the current CloseShape
                                        // setting.
                                        _pvf.BuildHouseArray(ProPresenter.App.Settings.CloseShape);
                                    }


                                    _pvf.Activity.RunOnUiThread(() =>
                                    {
                                        // Redraws the house overlay after the vertex edit.
                                        _pvf.housePolygon.Invalidate();
                                    });
                                }
                            }
                        }
                    }





                    // Whole-section drag for pavers. It needs Vpa from an earlier paver Down.
                    if (_pvf.bPatternMode && ptrcount < 2 && _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT && _pvf.Vpa != null)
                    {

                        if (_pvf.bMove && _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT && _pvf.paverPoints != null && _pvf.paverPoints.Count > 0 && _pvf.movePoint.X != -1
                            && _pvf.movePoint.Y != -1 && _pvf.paverPolygon != null)
                        {
                            Point ptC = new Point(pt.X, pt.Y);



                            // Paver drag delta, from the anchor to the raw finger position.
                            float fx = ptC.X + -_pvf.movePoint.X;
                            float fy = ptC.Y + -_pvf.movePoint.Y;

                            // The whole paver layer must stay inside child 0 for the shift to
                            // apply.
                            bool bMoved = true;
                            for (int nCount = 0; nCount < _pvf.paverPoints.Count; nCount++)
                            {
                                Point ptT = new Point(_pvf.paverPoints[nCount]);
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                ptT.X += (int)fx;
                                ptT.Y += (int)fy;
                                if (!(ptT.X >= 0 && ptT.Y >= 0 && ptT.X <= this.GetChildAt(0).Width && ptT.Y <= this.GetChildAt(0).Height)) bMoved = false;
                            }
                            // A nMoveIndex outside Vpa skips the shift, for example after a
                            // rebuild left fewer sections.
                            if (bMoved && _pvf.nMoveIndex != -1 && _pvf.Vpa.Count > 0 && _pvf.nMoveIndex < _pvf.Vpa.Count)
                            {
                                _pvf.bIsDirty = true;
                                for (int nCount = 0; nCount < _pvf.Vpa[_pvf.nMoveIndex].Points.Count; nCount++)
                                {
                                    Point ptT = _pvf.Vpa[_pvf.nMoveIndex].Points[nCount];
                                    // Terminators and repeat entries of the same paver point are
                                    // skipped.
                                    if ((ptT.X == -1 && ptT.Y == -1) || _pvf.Vpa[_pvf.nMoveIndex].Points.FindIndex(p => p == ptT) < nCount) continue;
                                    if (fx != 0 || fy != 0)
                                    {
                                        // The paver section's own Point object is shifted.
                                        Point ptPP = _pvf.Vpa[_pvf.nMoveIndex].Points[nCount];
                                        ptPP.X += (int)fx;
                                        ptPP.Y += (int)fy;


                                        PointF ptFP = new PointF(ptPP.X, ptPP.Y);
                                        // The half-pixel snap keeps whole-number paver coordinates
                                        // unchanged.
                                        float fXSnap = 0.5f;
                                        float fYSnap = 0.5f;
                                        if (ptFP.X % fXSnap < (fXSnap / 2)) ptFP.X = ptFP.X - ptFP.X % fXSnap; else ptFP.X = ptFP.X + (fXSnap - ptFP.X % fXSnap);
                                        if (ptFP.Y % fYSnap < (fYSnap / 2)) ptFP.Y = ptFP.Y - ptFP.Y % fYSnap; else ptFP.Y = ptFP.Y + (fYSnap - ptFP.Y % fYSnap);

                                        ptPP.X = (int)ptFP.X;
                                        ptPP.Y = (int)ptFP.Y;

                                        for (int n = 0; n < _pvf.paverPoints.Count; n++)
                                        {
                                            if (_pvf.Vpa[_pvf.nMoveIndex].Points[nCount] == _pvf.paverPoints[n])
                                            {
                                                // Paver entries equal to the section point are set
                                                // to the shifted object.
                                                _pvf.paverPoints[n] = ptPP;
                                                System.Console.WriteLine("moved X: {0}", ptPP.X);
                                                System.Console.WriteLine("moved Y: {0}", ptPP.Y);
                                            }
                                        }
                                    }

                                }

                                // The paver anchor advances by the applied delta.
                                _pvf.movePoint.X += (int)fx;
                                _pvf.movePoint.Y += (int)fy;

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.paverPolygon.Invalidate();
                                });
                            }
                        }
                    }

                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.PAVER || _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT))
                    {

                        // Drag editing of paver vertices, with the same rules.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT) break;
                        // Paver vertex drag. It needs at least one paver point.
                        if (_pvf.paverPoints != null && _pvf.paverPoints.Count > 0)
                        {
                            Point ptc = new Point(pt.X, pt.Y);
                            // Strict bounds for paver drags.
                            if (ptc.X > 0 && ptc.Y > 0 && ptc.X < this.GetChildAt(0).Width && ptc.Y < this.GetChildAt(0).Height && _pvf.paverPoints.Count > 0)       // screen edge
                            {
                                if (ptc.X <= _pvf.paverPoints[_pvf.paverPoints.Count - 1].X - 3
                                    || ptc.X >= _pvf.paverPoints[_pvf.paverPoints.Count - 1].X + 3
                                    || ptc.Y <= _pvf.paverPoints[_pvf.paverPoints.Count - 1].Y - 3
                                    || ptc.Y >= _pvf.paverPoints[_pvf.paverPoints.Count - 1].Y + 3)
                                {
                                    // The selected paver vertex is taken out for reinsertion.
                                    // Without a selection, the last paver point is replaced.
                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0) _pvf.paverPoints.RemoveAt(_pvf.nSelectIndex);
                                    else _pvf.paverPoints.RemoveAt(_pvf.paverPoints.Count - 1);

                                    _pvf.bIsDirty = true;

                                    // The dragged paver point is snapped to the grid.
                                    PointF ptF = new PointF(ptc.X, ptc.Y);
                                    float fXSnap = 6;
                                    float fYSnap = 6;
                                    if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                                    else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                                    if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                                    if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                                    ptc.X = (int)ptF.X;
                                    ptc.Y = (int)ptF.Y;


                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0)
                                    {
                                        // The paver vertex goes back at its old index.
                                        _pvf.paverPoints.Insert(_pvf.nSelectIndex, ptc);
                                    }
                                    else
                                    {
                                        _pvf.paverPoints.Add(ptc);
                                        _pvf.nSelectIndex = _pvf.paverPoints.Count - 1;
                                    }

                                    // Pushes paverPoints to the paver overlay.
                                    _pvf.paverPolygon.AddPoints(_pvf.paverPoints);
                                    if (_pvf.paverPoints.Count > 1)
                                    {
                                        if (_pvf.paverMidPoints != null)
                                        {
                                            // The old paver midpoint list is emptied and dropped
                                            // before it is rebuilt.
                                            _pvf.paverMidPoints.RemoveRange(0, _pvf.paverMidPoints.Count);
                                            _pvf.paverMidPoints.Clear();
                                            _pvf.paverMidPoints = null;
                                        }
                                        _pvf.paverMidPoints = new List<Point>();

                                        // Paver midpoints use the same rule: only segments longer
                                        // than 100 px get one.
                                        for (int nCount = 0; nCount < _pvf.paverPoints.Count - 1; nCount++)
                                        {
                                            Point ptT = _pvf.paverPoints[nCount];
                                            if (ptT.X == -1 && ptT.Y == -1) continue;

                                            Point ptT1 = _pvf.paverPoints[nCount + 1];
                                            float fDiffx = ptT.X - ptT1.X;
                                            float fDiffy = ptT.Y - ptT1.Y;

                                            float fDist = (float)System.Math.Sqrt(fDiffx * fDiffx + fDiffy * fDiffy);
                                            // For example, paver points (10,10) and (130,10) give
                                            // a length of 120 and a midpoint at (70,10).
                                            if (fDist > 100) _pvf.paverMidPoints.Add(new Point((ptT.X + ptT1.X) / 2, (ptT.Y + ptT1.Y) / 2));

                                        }


                                        // Paver sections are rebuilt with the current CloseShape
                                        // setting.
                                        _pvf.BuildPaverArray(ProPresenter.App.Settings.CloseShape);
                                    }
                                    _pvf.Activity.RunOnUiThread(() =>
                                    {
                                        _pvf.paverPolygon.Invalidate();
                                    });
                                }
                            }
                        }
                    }




                    // Whole-section drag for edging. It needs Epa from an earlier edging Down.
                    if (_pvf.bPatternMode && ptrcount < 2 && _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT && _pvf.Epa != null)
                    {
                        if (_pvf.bMove && _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT && _pvf.edgingPoints != null && _pvf.edgingPoints.Count > 0 && _pvf.movePoint.X != -1
                            && _pvf.movePoint.Y != -1 && _pvf.edgingPolygon != null)
                        {
                            Point ptC = new Point(pt.X, pt.Y);



                            // Edging drag delta from the anchor.
                            float fx = ptC.X + -_pvf.movePoint.X;
                            float fy = ptC.Y + -_pvf.movePoint.Y;

                            // The whole edging layer must stay inside child 0 for the shift to
                            // apply.
                            bool bMoved = true;
                            for (int nCount = 0; nCount < _pvf.edgingPoints.Count; nCount++)
                            {
                                Point ptT = new Point(_pvf.edgingPoints[nCount]);
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                ptT.X += (int)fx;
                                ptT.Y += (int)fy;
                                if (!(ptT.X >= 0 && ptT.Y >= 0 && ptT.X <= this.GetChildAt(0).Width && ptT.Y <= this.GetChildAt(0).Height)) bMoved = false;
                            }
                            if (bMoved && _pvf.nMoveIndex != -1 && _pvf.Epa.Count > 0 && _pvf.nMoveIndex < _pvf.Epa.Count)
                            {
                                _pvf.bIsDirty = true;
                                for (int nCount = 0; nCount < _pvf.Epa[_pvf.nMoveIndex].Points.Count; nCount++)
                                {
                                    Point ptT = _pvf.Epa[_pvf.nMoveIndex].Points[nCount];
                                    // Terminators and repeat entries of the same edging point are
                                    // skipped.
                                    if ((ptT.X == -1 && ptT.Y == -1) || _pvf.Epa[_pvf.nMoveIndex].Points.FindIndex(p => p == ptT) < nCount) continue;
                                    if (fx != 0 || fy != 0)
                                    {
                                        // The edging section's own Point object is shifted.
                                        Point ptPP = _pvf.Epa[_pvf.nMoveIndex].Points[nCount];
                                        ptPP.X += (int)fx;
                                        ptPP.Y += (int)fy;


                                        PointF ptFP = new PointF(ptPP.X, ptPP.Y);
                                        float fXSnap = 0.5f;
                                        float fYSnap = 0.5f;
                                        if (ptFP.X % fXSnap < (fXSnap / 2)) ptFP.X = ptFP.X - ptFP.X % fXSnap; else ptFP.X = ptFP.X + (fXSnap - ptFP.X % fXSnap);
                                        if (ptFP.Y % fYSnap < (fYSnap / 2)) ptFP.Y = ptFP.Y - ptFP.Y % fYSnap; else ptFP.Y = ptFP.Y + (fYSnap - ptFP.Y % fYSnap);

                                        ptPP.X = (int)ptFP.X;
                                        ptPP.Y = (int)ptFP.Y;

                                        for (int n = 0; n < _pvf.edgingPoints.Count; n++)
                                        {
                                            if (_pvf.Epa[_pvf.nMoveIndex].Points[nCount] == _pvf.edgingPoints[n])
                                            {
                                                // Edging entries equal to the section point are set
                                                // to the shifted object.
                                                _pvf.edgingPoints[n] = ptPP;
                                                System.Console.WriteLine("moved X: {0}", ptPP.X);
                                                System.Console.WriteLine("moved Y: {0}", ptPP.Y);
                                            }
                                        }
                                    }

                                }

                                // The edging anchor advances by the applied delta.
                                _pvf.movePoint.X += (int)fx;
                                _pvf.movePoint.Y += (int)fy;

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.edgingPolygon.Invalidate();
                                });
                            }
                        }
                    }

                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.EDGING || _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT))
                    {

                        // Drag editing of edging vertices. No midpoints are rebuilt here, only
                        // Epa.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT) break;
                        // Edging vertex drag. It needs at least one edging point.
                        if (_pvf.edgingPoints != null && _pvf.edgingPoints.Count > 0)
                        {
                            Point ptc = new Point(pt.X, pt.Y);
                            // Strict bounds for edging drags.
                            if (ptc.X > 0 && ptc.Y > 0 && ptc.X < this.GetChildAt(0).Width && ptc.Y < this.GetChildAt(0).Height && _pvf.edgingPoints.Count > 0)       // screen edge
                            {
                                if (ptc.X <= _pvf.edgingPoints[_pvf.edgingPoints.Count - 1].X - 3
                                    || ptc.X >= _pvf.edgingPoints[_pvf.edgingPoints.Count - 1].X + 3
                                    || ptc.Y <= _pvf.edgingPoints[_pvf.edgingPoints.Count - 1].Y - 3
                                    || ptc.Y >= _pvf.edgingPoints[_pvf.edgingPoints.Count - 1].Y + 3)
                                {
                                    // The selected edging vertex is taken out for reinsertion.
                                    // Without a selection, the last edging point is replaced.
                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0) _pvf.edgingPoints.RemoveAt(_pvf.nSelectIndex);
                                    else _pvf.edgingPoints.RemoveAt(_pvf.edgingPoints.Count - 1);

                                    _pvf.bIsDirty = true;

                                    PointF ptF = new PointF(ptc.X, ptc.Y);
                                    float fXSnap = 6;
                                    float fYSnap = 6;
                                    if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                                    else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                                    if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                                    if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                                    ptc.X = (int)ptF.X;
                                    ptc.Y = (int)ptF.Y;


                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0)
                                    {
                                        // The edging vertex goes back at its old index.
                                        _pvf.edgingPoints.Insert(_pvf.nSelectIndex, ptc);
                                    }
                                    else
                                    {
                                        _pvf.edgingPoints.Add(ptc);
                                        _pvf.nSelectIndex = _pvf.edgingPoints.Count - 1;
                                    }

                                    _pvf.edgingPolygon.AddPoints(_pvf.edgingPoints);
                                    // Epa is rebuilt after every edging drag step, so a section
                                    // drag in the same gesture sees the new points.
                                    _pvf.BuildEdgeArray();

                                    _pvf.Activity.RunOnUiThread(() =>
                                    {
                                        _pvf.edgingPolygon.Invalidate();
                                    });
                                }
                            }
                        }
                    }




                    if (_pvf.bPatternMode && ptrcount < 2 && (_pvf.nDrawMode == (int)Constants.DrawModes.PLANT || _pvf.nDrawMode == (int)Constants.DrawModes.PLANTEDIT))
                    {
                        // Symbol dragging. The selected symbol's entries are removed from all six
                        // lists and reinserted at the same index with the stored current
                        // attributes. This keeps the lists aligned.
                        if (!_pvf.bSelect && _pvf.nDrawMode == (int)Constants.DrawModes.PLANTEDIT) break;
                        // Needs plantArray, which a plant Down creates. The 3 px threshold below
                        // is measured against the last symbol, not the selected one.
                        if (_pvf.plantArray.Points != null && _pvf.plantArray.Points.Count > 0)
                        {
                            Point ptc = new Point(pt.X, pt.Y);
                            // Strict bounds for plant drags.
                            if (ptc.X > 0 && ptc.Y > 0 && ptc.X < this.GetChildAt(0).Width && ptc.Y < this.GetChildAt(0).Height && _pvf.plantArray.Points.Count > 0)       // screen edge
                            {
                                if (ptc.X <= _pvf.plantArray.Points[_pvf.plantArray.Points.Count - 1].X - 3
                                    || ptc.X >= _pvf.plantArray.Points[_pvf.plantArray.Points.Count - 1].X + 3
                                    || ptc.Y <= _pvf.plantArray.Points[_pvf.plantArray.Points.Count - 1].Y - 3
                                    || ptc.Y >= _pvf.plantArray.Points[_pvf.plantArray.Points.Count - 1].Y + 3)
                                {
                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0)
                                    {
                                        // All six entries of the selected symbol are removed at
                                        // the same index, so the lists stay aligned.
                                        _pvf.plantArray.Points.RemoveAt(_pvf.nSelectIndex);
                                        _pvf.plantArray.Type.RemoveAt(_pvf.nSelectIndex);
                                        _pvf.plantArray.Name.RemoveAt(_pvf.nSelectIndex);
                                        _pvf.plantArray.ObjectID.RemoveAt(_pvf.nSelectIndex);
                                        _pvf.plantArray.ColorID.RemoveAt(_pvf.nSelectIndex);
                                        _pvf.plantArray.SymbolID.RemoveAt(_pvf.nSelectIndex);
                                    }
                                    else
                                    {
                                        // Without a selection, the newest symbol's entries are
                                        // removed from each list's end.
                                        _pvf.plantArray.Points.RemoveAt(_pvf.plantArray.Points.Count - 1);
                                        _pvf.plantArray.Type.RemoveAt(_pvf.plantArray.Type.Count - 1);
                                        _pvf.plantArray.Name.RemoveAt(_pvf.plantArray.Name.Count - 1);
                                        _pvf.plantArray.ObjectID.RemoveAt(_pvf.plantArray.ObjectID.Count - 1);
                                        _pvf.plantArray.ColorID.RemoveAt(_pvf.plantArray.ColorID.Count - 1);
                                        _pvf.plantArray.SymbolID.RemoveAt(_pvf.plantArray.SymbolID.Count - 1);
                                    }


                                    _pvf.bIsDirty = true;

                                    // The dragged symbol position is snapped to the grid.
                                    PointF ptF = new PointF(ptc.X, ptc.Y);
                                    float fXSnap = 6;
                                    float fYSnap = 6;
                                    if (ProPresenter.App.Settings.Snap2) { fXSnap = 12; fYSnap = 12; }
                                    else if (ProPresenter.App.Settings.Snap3) { fXSnap = 24; fYSnap = 24; }


                                    if (ptF.X % fXSnap < (fXSnap / 2)) ptF.X = ptF.X - ptF.X % fXSnap; else ptF.X = ptF.X + (fXSnap - ptF.X % fXSnap);
                                    if (ptF.Y % fYSnap < (fYSnap / 2)) ptF.Y = ptF.Y - ptF.Y % fYSnap; else ptF.Y = ptF.Y + (fYSnap - ptF.Y % fYSnap);
                                    ptc.X = (int)ptF.X;
                                    ptc.Y = (int)ptF.Y;

                                    if (_pvf.bSelect && _pvf.nSelectIndex >= 0)
                                    {
                                        // The symbol goes back at its old index with the
                                        // attributes stored by the hit test, not the current
                                        // settings.
                                        _pvf.plantArray.Points.Insert(_pvf.nSelectIndex, ptc);
                                        _pvf.plantArray.Type.Insert(_pvf.nSelectIndex, _pvf.nDrawType);
                                        _pvf.plantArray.Name.Insert(_pvf.nSelectIndex, _pvf.sCurName);
                                        _pvf.plantArray.ObjectID.Insert(_pvf.nSelectIndex, _pvf.nCurObjectID);
                                        _pvf.plantArray.ColorID.Insert(_pvf.nSelectIndex, _pvf.nColorID);
                                        _pvf.plantArray.SymbolID.Insert(_pvf.nSelectIndex, _pvf.nCurSymbolID);
                                    }
                                    else
                                    {
                                        // In the append path the symbol takes the current
                                        // settings, and these become the stored selection, as when
                                        // a symbol is placed by a tap.
                                        _pvf.plantArray.Points.Add(ptc);
                                        _pvf.plantArray.Type.Add(ProPresenter.App.Settings.DrawType);
                                        _pvf.plantArray.Name.Add(ProPresenter.App.Settings.CurrentName);
                                        _pvf.plantArray.ObjectID.Add(ProPresenter.App.Settings.CurrentID);
                                        _pvf.plantArray.ColorID.Add(ProPresenter.App.Settings.ColorID);
                                        _pvf.plantArray.SymbolID.Add(ProPresenter.App.Settings.CurrentSymbolID);
                                        _pvf.nSelectIndex = _pvf.plantArray.Points.Count - 1;
                                        _pvf.nDrawType = ProPresenter.App.Settings.DrawType;
                                        _pvf.sCurName = ProPresenter.App.Settings.CurrentName;
                                        _pvf.nCurObjectID = ProPresenter.App.Settings.CurrentID;
                                        _pvf.nColorID = ProPresenter.App.Settings.ColorID;
                                        _pvf.nCurSymbolID = ProPresenter.App.Settings.CurrentSymbolID;
                                    }
                                    _pvf.bIsDirty = true;

                                    // Pushes the whole symbol store to the plant overlay and
                                    // redraws it directly.
                                    _pvf.plantPolygon.AddPointArray(_pvf.plantArray);
                                    _pvf.plantPolygon.Invalidate();
                                }
                            }
                        }
                    }

                    break;

                case MotionEventActions.Up:
                case MotionEventActions.PointerUp:
                // Lift events carry pointer index bits in the same way, so PointerUp matches index
                // 0 and Pointer2Up matches index 1.
                case MotionEventActions.Pointer2Up:
                    // On lift, every non-empty layer is marked dirty, pushed to its overlay, and
                    // has its midpoints and sections rebuilt. This happens whatever the current
                    // mode is.
                    if (_pvf.bPatternMode && _pvf.propertyPoints != null && _pvf.propertyPoints.Count > 0)
                    {
                        // Dirty is set on any lift while the layer has points, even if the gesture
                        // changed nothing.
                        _pvf.bIsDirty = true;

                        if (_pvf.propertyPoints.Count > 0)
                        {
                            // Without an overlay, for example when this layer has never been
                            // tapped in its own mode, the list is not pushed, but midpoints and
                            // sections are still rebuilt.
                            if (_pvf.propertyPolygon != null)
                            {
                                _pvf.propertyPolygon.AddPoints(_pvf.propertyPoints);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.propertyPolygon.Invalidate();
                                });
                            }
                        }

                        if (_pvf.propertyPoints.Count > 1)
                        {
                            if (_pvf.propertyMidPoints != null)
                            {
                                // The old property midpoint list is emptied and dropped before it
                                // is rebuilt.
                                _pvf.propertyMidPoints.RemoveRange(0, _pvf.propertyMidPoints.Count);
                                _pvf.propertyMidPoints.Clear();
                                _pvf.propertyMidPoints = null;
                            }
                            _pvf.propertyMidPoints = new List<Point>();

                            for (int nCount = 0; nCount < _pvf.propertyPoints.Count - 1; nCount++)
                            {
                                Point ptT = _pvf.propertyPoints[nCount];
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                Point ptT1 = _pvf.propertyPoints[nCount + 1];
                                if (ptT1.X == -1 && ptT1.Y == -1) continue;
                                float fDiffx = ptT.X - ptT1.X;
                                float fDiffy = ptT.Y - ptT1.Y;

                                float fDist = (float)System.Math.Sqrt(fDiffx * fDiffx + fDiffy * fDiffy);
                                // Midpoints are rebuilt for segments longer than 100 px, as during
                                // dragging.
                                if (fDist > 100) _pvf.propertyMidPoints.Add(new Point((ptT.X + ptT1.X) / 2, (ptT.Y + ptT1.Y) / 2));

                            }

                            // Property sections are rebuilt with the current CloseShape setting
                            // after every lift.
                            _pvf.BuildPropertyArray(ProPresenter.App.Settings.CloseShape);
                        }

                    }

                    if (_pvf.bPatternMode && _pvf.housePoints != null && _pvf.housePoints.Count > 0)
                    {
                        // Lifting also marks the house layer dirty whenever it has points.
                        _pvf.bIsDirty = true;

                        if (_pvf.housePoints.Count > 0)
                        {
                            if (_pvf.housePolygon != null)
                            {
                                // Pushes housePoints to its overlay on every lift, whatever the
                                // current mode.
                                _pvf.housePolygon.AddPoints(_pvf.housePoints);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.housePolygon.Invalidate();
                                });
                            }
                        }

                        if (_pvf.housePoints.Count > 1)
                        {
                            if (_pvf.houseMidPoints != null)
                            {
                                // The house midpoint list is cleared and recreated on lift.
                                _pvf.houseMidPoints.RemoveRange(0, _pvf.houseMidPoints.Count);
                                _pvf.houseMidPoints.Clear();
                                _pvf.houseMidPoints = null;
                            }
                            _pvf.houseMidPoints = new List<Point>();

                            for (int nCount = 0; nCount < _pvf.housePoints.Count - 1; nCount++)
                            {
                                Point ptT = _pvf.housePoints[nCount];
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                Point ptT1 = _pvf.housePoints[nCount + 1];
                                if (ptT1.X == -1 && ptT1.Y == -1) continue;
                                float fDiffx = ptT.X - ptT1.X;
                                float fDiffy = ptT.Y - ptT1.Y;

                                float fDist = (float)System.Math.Sqrt(fDiffx * fDiffx + fDiffy * fDiffy);
                                // House midpoints on lift follow the 100 px rule.
                                if (fDist > 100) _pvf.houseMidPoints.Add(new Point((ptT.X + ptT1.X) / 2, (ptT.Y + ptT1.Y) / 2));

                            }


                            // House sections are rebuilt on lift with CloseShape.
                            _pvf.BuildHouseArray(ProPresenter.App.Settings.CloseShape);
                        }
                    }

                    if (_pvf.bPatternMode && _pvf.paverPoints != null && _pvf.paverPoints.Count > 0)
                    {
                        // Lifting marks the paver layer dirty whenever it has points.
                        _pvf.bIsDirty = true;

                        if (_pvf.paverPoints.Count > 0)
                        {
                            if (_pvf.paverPolygon != null)
                            {
                                // Pushes paverPoints to its overlay on lift.
                                _pvf.paverPolygon.AddPoints(_pvf.paverPoints);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.paverPolygon.Invalidate();
                                });
                            }
                        }

                        if (_pvf.paverPoints.Count > 1)
                        {
                            if (_pvf.paverMidPoints != null)
                            {
                                // The paver midpoint list is cleared and recreated on lift.
                                _pvf.paverMidPoints.RemoveRange(0, _pvf.paverMidPoints.Count);
                                _pvf.paverMidPoints.Clear();
                                _pvf.paverMidPoints = null;
                            }
                            _pvf.paverMidPoints = new List<Point>();

                            for (int nCount = 0; nCount < _pvf.paverPoints.Count - 1; nCount++)
                            {
                                Point ptT = _pvf.paverPoints[nCount];
                                if (ptT.X == -1 && ptT.Y == -1) continue;

                                Point ptT1 = _pvf.paverPoints[nCount + 1];
                                float fDiffx = ptT.X - ptT1.X;
                                float fDiffy = ptT.Y - ptT1.Y;

                                float fDist = (float)System.Math.Sqrt(fDiffx * fDiffx + fDiffy * fDiffy);
                                // Paver midpoints on lift follow the 100 px rule.
                                if (fDist > 100) _pvf.paverMidPoints.Add(new Point((ptT.X + ptT1.X) / 2, (ptT.Y + ptT1.Y) / 2));

                            }


                            // Paver sections are rebuilt on lift with CloseShape.
                            _pvf.BuildPaverArray(ProPresenter.App.Settings.CloseShape);
                        }
                    }

                    // Edging only refreshes its overlay on lift. It has no midpoint or section
                    // rebuild.
                    if (_pvf.bPatternMode && _pvf.edgingPoints != null && _pvf.edgingPoints.Count > 0)
                    {
                        // Edging is marked dirty on lift whenever it has points.
                        _pvf.bIsDirty = true;

                        if (_pvf.edgingPoints.Count > 0)
                        {
                            if (_pvf.edgingPolygon != null)
                            {
                                // Pushes edgingPoints to its overlay on lift, when the overlay
                                // exists.
                                _pvf.edgingPolygon.AddPoints(_pvf.edgingPoints);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.edgingPolygon.Invalidate();
                                });
                            }
                        }
                    }




                    // Plant symbols have no lift step here. They are pushed to their overlay
                    // during Down and Move.
                    break;

                case MotionEventActions.Cancel:
                    // Cancel leaves bSelect, bMove and the anchor as they are. The next Down
                    // resets them.
                    break;

                case MotionEventActions.Outside:
                    // Outside events change nothing.
                    break;
            }


            // The touch is always consumed, so views underneath never receive it.
            return true;
        }


        /// <summary>
        /// Forwards listener callbacks to the same handler, so both paths behave identically.
        /// </summary>
        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            // Returns true as well, so a touch that reaches the listener is consumed there.
            return OnTouchEvent(e);
        }



    }
}
