using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Host;
using Android.Views;
using Android.Widget;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using SkiaSharp;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>J15-J18: the line layers of the plan screen, driven through the layer buttons, canvas touches and bar actions.</summary>
	public class PlanLayersTests
	{
		PlanViewFragment pv;
		const int Property = 0, House = 1, Paver = 3, Edging = 4;	// rows of the layer popup

		// the plan screen as a user reaches it (trial user), with the default grid (snap 12 px) and scale (12 px a foot)
		void OpenPlan(bool closeShape = true)
		{
			MainActivity.planView = null; MainActivity.designView = null;	// a new process starts without the last run's screens
			AppHost.Start();
			Assert.True(AndroidHost.DropDown(3));
			AndroidHost.Pump(500);
			AndroidHost.Tap("OK");
			pv = MainActivity.planView;
			Assert.NotNull(pv);
			Drag(900, 600, 1200, 900);	// the plan shows centred: the user scrolls its top left into view
			var s = App.Settings;
			s.Snap1 = s.Snap3 = s.Scale1 = s.Scale3 = s.Scale4 = s.ShowMetric = false;
			s.Snap2 = s.Scale2 = true;
			s.CloseShape = closeShape;
		}

		static void Layer(int row)
		{
			var v = ((ListView)AndroidHost.VisibleWindows().OfType<PopupWindow>().First().ContentView).GetChildAt(row);
			var loc = new int[2];
			v.GetLocationOnScreen(loc);
			AndroidHost.Touch(loc[0] + v.Width / 2, loc[1] + v.Height / 2);
		}

		LayerRelativePlanView Canvas => (LayerRelativePlanView)((HVScrollView)pv.View).GetChildAt(0);

		// plan point -> display point: plan coordinates are those of the canvas image (child 0 of the layer view)
		int[] Screen(int x, int y)
		{
			var loc = new int[2];
			Canvas.GetChildAt(0).GetLocationOnScreen(loc);
			return new[] { loc[0] + x, loc[1] + y };
		}
		void Tap(int x, int y) { var p = Screen(x, y); AndroidHost.Touch(p[0], p[1]); }
		void Drag(int x, int y, int x2, int y2)
		{
			var p = Screen(x, y); var q = Screen(x2, y2);
			AndroidHost.TouchDown(p[0], p[1]);
			AndroidHost.TouchMove((p[0] + q[0]) / 2, (p[1] + q[1]) / 2);
			AndroidHost.TouchMove(q[0], q[1]);
			AndroidHost.TouchUp(q[0], q[1]);
			AndroidHost.Pump();
		}
		static string Pts(IEnumerable<Point> l) => l == null ? "" : string.Join(" ", l.Select(p => p.X + "," + p.Y));
		static SKColor Pixel(SKBitmap b, int[] p) => b.GetPixel(p[0], p[1]);

		// the texts a view draws (its labels), read from an SVG rendering
		static string[] Labels(View v)
		{
			var ms = new MemoryStream();
			using (var sk = SKSvgCanvas.Create(new SKRect(0, 0, 3000, 2000), ms)) v.Draw(new Android.Graphics.Canvas(sk, 3000, 2000));
			return Regex.Matches(Encoding.UTF8.GetString(ms.ToArray()), ">([^<>]+)</text>").Select(m => System.Net.WebUtility.HtmlDecode(m.Groups[1].Value).Trim()).ToArray();
		}

		/// <summary>What every line layer offers: taps draw snapped points, edit mode moves a vertex and the whole shape (by its
		/// handle 70 px up-left of the first point), new shape, cancel point, delete after the alert; the last delete takes the
		/// layer's view off the canvas. The layer-specific step runs after the first shape is drawn.</summary>
		void DrawEditDelete(int layer, Func<List<Point>> points, Func<View> polygon, int drawMode, Action afterDraw)
		{
			OpenPlan();
			Layer(layer);
			Assert.Equal(drawMode, pv.nDrawMode);
			Tap(200, 200); Tap(500, 200); Tap(500, 500); Tap(200, 500);
			Assert.Equal("204,204 504,204 504,504 204,504", Pts(points().Take(4)));
			Assert.Same(Canvas, polygon().Parent);
			afterDraw();
			int n = points().Count;

			AndroidHost.ChooseMenu("action_editmode_mi");
			Assert.Equal(drawMode + 1, pv.nDrawMode);
			Drag(500, 500, 560, 560);
			Assert.Equal(n, points().Count);
			Assert.Contains("564,564", Pts(points()));
			var before = points().Select(p => new Point(p)).ToList();
			Drag(130, 130, 230, 180);	// handle of the shape at (134,134)
			Assert.Equal(Pts(before.Select(p => new Point(p.X + 98, p.Y + 48))), Pts(points()));

			AndroidHost.ChooseMenu("action_newshape_mi");
			Assert.Equal(drawMode, pv.nDrawMode);
			Assert.Equal("-1,-1", Pts(points().Skip(n)));
			Tap(800, 200); Tap(1000, 200);
			Assert.Equal("-1,-1 804,204 996,204", Pts(points().Skip(n)));
			AndroidHost.ChooseMenu("action_cancelpoint_plan_mi");
			Assert.Equal("-1,-1 804,204", Pts(points().Skip(n)));

			AndroidHost.ChooseMenu("action_deleteplan_mi");
			Assert.True(AndroidHost.Tap("Yes"));
			Assert.Equal(n, points().Count);
			Tap(302, 252);	// selects the first point of the moved shape
			AndroidHost.ChooseMenu("action_deleteplan_mi");
			Assert.True(AndroidHost.Tap("Yes"));
			Assert.Null(points());
			Assert.Null(polygon());
			Assert.Equal(1, Canvas.ChildCount);	// only the plan image: the deleted layer is no longer drawn
			Assert.Equal(drawMode, pv.nDrawMode);
		}

		[Fact]
		public void J15_PropertyLinesAreDrawnRedDashedClosedSplitMovedAndDeleted()
		{
			DrawEditDelete(Property, () => pv.propertyPoints, () => pv.propertyPolygon, 1, () =>
			{
				AndroidHost.ChooseMenu("action_closeshape_mi");
				Assert.Same(pv.propertyPoints[0], pv.propertyPoints[4]);
				using (var b = AndroidHost.Render())
				{
					var row = Enumerable.Range(220, 270).Select(x => Pixel(b.SKBitmap, Screen(x, 204))).ToList();
					Assert.Contains(row, c => c.Red > 150 && c.Green < 100);	// red dashes
					Assert.Contains(row, c => c.Red < 150 || c.Green > 100);	// and gaps
				}
				AndroidHost.ChooseMenu("action_editmode_mi");
				Tap(350, 200);	// the midpoint of the top edge splits it
				Assert.Equal("204,204 354,204 504,204", Pts(pv.propertyPoints.Take(3)));
				AndroidHost.ChooseMenu("action_drawmode_mi");
			});
		}

		[Fact]
		public void J16_HouseLinesAreDrawnAsABlackClosedOutline()
		{
			DrawEditDelete(House, () => pv.housePoints, () => pv.housePolygon, 3, () =>
			{
				AndroidHost.ChooseMenu("action_closeshape_mi");
				Assert.Equal(5, pv.housePoints.Count);
				using (var b = AndroidHost.Render())
					foreach (var p in new[] { Screen(260, 204), Screen(204, 420), Screen(420, 504) })
						Assert.True(Pixel(b.SKBitmap, p).Red < 60 && Pixel(b.SKBitmap, p).Blue < 60);
			});
		}

		[Fact]
		public void J17_PaversAreDrawnAsFilledClosedAreas()
		{
			DrawEditDelete(Paver, () => pv.paverPoints, () => pv.paverPolygon, 9, () =>
			{
				using (var b = AndroidHost.Render())
				{
					Func<int, int, double> mean = (x0, y0) => Enumerable.Range(0, 24).SelectMany(i => Enumerable.Range(0, 24).Select(j => Pixel(b.SKBitmap, Screen(x0 + i, y0 + j)))).Average(c => c.Red + c.Green + c.Blue);
					Assert.True(mean(300, 300) < mean(300, 600) - 60);	// filled inside, plain grid outside
				}
				Assert.Equal(4, pv.paverMidPoints.Count);	// the closing edge has its midpoint too
			});
		}

		[Fact]
		public void J18_EdgingIsDrawnAsACurveLabelledWithItsLength()
		{
			DrawEditDelete(Edging, () => pv.edgingPoints, () => pv.edgingPolygon, 7, () =>
			{
				var label = Labels(pv.edgingPolygon).Single();
				Assert.EndsWith("'", label);
				Assert.True(float.Parse(label.TrimEnd('\''), System.Globalization.CultureInfo.InvariantCulture) > 900 / 12f);	// the curve is longer than the 900 px polyline
				Assert.Null(pv.edgingPoints.FirstOrDefault(p => p.X == 204 && p.Y == 204 && p != pv.edgingPoints[0]));	// open: not closed back
			});
		}

		[Fact]
		public void TapsSnapToTheGridOfTheSnapSetting()
		{
			OpenPlan();
			Layer(Property);
			Tap(200, 200); Tap(297, 200);	// grid 12: 200 -> 204, 297 -> 300 (halves round up)
			App.Settings.Snap2 = false; App.Settings.Snap3 = true;
			Tap(413, 190);	// grid 24: 413 -> 408, 190 -> 192
			App.Settings.Snap3 = false; App.Settings.Snap1 = true;
			Tap(500, 200);	// grid 6: 500 -> 498, 200 -> 198
			Assert.Equal("204,204 300,204 408,192 498,198", Pts(pv.propertyPoints));
		}

		[Fact]
		public void ShapeSeparatorsOnNewCancelCloseAndDelete()
		{
			OpenPlan(closeShape: false);
			Layer(Property);
			Tap(200, 200); Tap(500, 200); Tap(500, 500);
			AndroidHost.ChooseMenu("action_newshape_mi");
			Tap(800, 200); Tap(1000, 200);
			Assert.Equal("204,204 504,204 504,504 -1,-1 804,204 996,204", Pts(pv.propertyPoints));
			Assert.Equal("354,204 504,354 900,204", Pts(pv.propertyMidPoints));	// no midpoint towards a separator
			AndroidHost.ChooseMenu("action_newshape_mi");
			AndroidHost.ChooseMenu("action_newshape_mi");
			Assert.Equal("804,204 996,204 -1,-1", Pts(pv.propertyPoints.Skip(4)));	// one separator however often
			AndroidHost.ChooseMenu("action_cancelpoint_plan_mi");	// the last point goes, and the separator left at the end with it
			Assert.Equal("-1,-1 804,204", Pts(pv.propertyPoints.Skip(3)));

			AndroidHost.ChooseMenu("action_closeshape_mi");	// each shape closes back to its own first point
			Assert.Equal("204,204 504,204 504,504 204,204 -1,-1 804,204", Pts(pv.propertyPoints));
			Tap(1000, 400);
			AndroidHost.ChooseMenu("action_closeshape_mi");
			AndroidHost.ChooseMenu("action_closeshape_mi");	// closing again keeps it closed
			Assert.Equal("-1,-1 804,204 996,396 804,204", Pts(pv.propertyPoints.Skip(4)));

			Tap(500, 200);	// selects a point of the first shape
			AndroidHost.ChooseMenu("action_deleteplan_mi");
			Assert.Contains("Delete Selected Property Shape", AndroidHost.Describe());
			Assert.True(AndroidHost.Tap("Yes"));
			Assert.Equal("804,204 996,396 804,204", Pts(pv.propertyPoints));
		}

		[Fact]
		public void AnEdgingShapeLeftEmptyByCancelPointLeavesTheOthersDrawn()
		{
			OpenPlan();
			Layer(Edging);
			Tap(200, 200); Tap(440, 200);
			AndroidHost.ChooseMenu("action_newshape_mi");
			Tap(600, 300);
			AndroidHost.ChooseMenu("action_newshape_mi");
			Tap(200, 500); Tap(440, 500);
			Tap(600, 300);	// selects the one-point shape
			AndroidHost.ChooseMenu("action_cancelpoint_plan_mi");
			Assert.Equal("204,204 444,204 -1,-1 -1,-1 204,504 444,504", Pts(pv.edgingPoints));
			Assert.Equal(new[] { "20'", "20'" }, Labels(pv.edgingPolygon));
		}

		[Fact]
		public void EdgingLengthFollowsTheScaleAndUnits()
		{
			OpenPlan();
			Layer(Edging);
			Tap(200, 200); Tap(440, 200);	// 240 px
			var s = App.Settings;
			Assert.Equal("20'", Labels(pv.edgingPolygon).Single());	// 12 px a foot
			s.Scale2 = false; s.Scale1 = true;
			Assert.Equal("10'", Labels(pv.edgingPolygon).Single());
			s.Scale1 = false; s.Scale3 = true;
			Assert.Equal("40'", Labels(pv.edgingPolygon).Single());
			s.Scale3 = false; s.Scale4 = true;
			Assert.Equal("80'", Labels(pv.edgingPolygon).Single());
			s.Scale4 = false; s.Scale2 = true; s.ShowMetric = true;
			Assert.Equal("6.1m", Labels(pv.edgingPolygon).Single());
		}
	}
}
