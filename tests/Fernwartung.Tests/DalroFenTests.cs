using System;
using DalroFen.component.data;
using DalroFen.component.data.variableresolver;
using DalroFen.util;
using Xunit;
using Point = System.Windows.Point;

namespace Fernwartung.Tests
{
    public class DalroFenTests
    {
        [Fact]
        public void VisibilityConditionKeepsNamesWhole()
        {
            var condition = new DataVisibilityCondition { Condition = "ERROR_STATE == 0 AND (SPEED < SPEED_MAX OR STANDBY BITAND 4)" };
            Assert.Equal(new[] { "ERROR_STATE", "SPEED", "SPEED_MAX", "STANDBY" }, condition.VariableList);
            Assert.True(condition.needUpdate("SPEED_MAX"));
            Assert.True(condition.needUpdate(""));
            Assert.False(condition.needUpdate("SPEED_MIN"));
        }

        [Fact]
        public void VariableResolverFindsVariables()
        {
            Assert.Equal(new[] { "ch", "axis" }, VariableResolver.getVariables("gain#ch#.#axis#.#ch#"));
            Assert.True(VariableResolver.containsVariables("gain#ch#"));
            Assert.False(VariableResolver.containsVariables("gain"));
        }

        [Fact]
        public void BezierControlPointsMakeASmoothCurve()
        {
            BezierCurve.getCurveControlPoints(new[] { new Point(0, 0), new Point(3, 6) }, out Point[] first, out Point[] second);
            Assert.Equal(new Point(1, 2), first[0]);
            Assert.Equal(new Point(2, 4), second[0]);

            var knots = new[] { new Point(0, 0), new Point(10, 20), new Point(20, 0), new Point(30, 10) };
            BezierCurve.getCurveControlPoints(knots, out first, out second);
            Assert.Equal(3, first.Length);
            for (int i = 1; i < knots.Length - 1; i++)
            {
                // Smooth at each inner knot: the control points on both sides lie opposite each other.
                Assert.Equal(knots[i].X - second[i - 1].X, first[i].X - knots[i].X, 9);
                Assert.Equal(knots[i].Y - second[i - 1].Y, first[i].Y - knots[i].Y, 9);
            }
            Assert.Equal(10, BezierCurve.getCurveControlPoints(knots).Length);
            Assert.Throws<ArgumentException>(() => BezierCurve.getCurveControlPoints(new[] { new Point(0, 0) }, out first, out second));
        }
    }
}
