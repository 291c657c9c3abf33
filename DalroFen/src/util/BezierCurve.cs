using System;

namespace DalroFen.util;
/// <summary>
/// Provides helper functions for generating Bezier curves.
/// </summary>
public static class BezierCurve {

    /// <summary>
    /// Get curve control points stored along with the curve points
    /// </summary>
    /// <param name="curve0">Curve points.</param>
    public static System.Windows.Point[] getCurveControlPoints(System.Windows.Point[] curve0) {
        // Each segment adds two control points, so n knots give n + 2(n - 1) entries; 4 knots give
        // 10.
        System.Windows.Point[] result = new System.Windows.Point[curve0.Length + 2 * (curve0.Length - 1)];
        int j = 0;
        System.Windows.Point[] controlPointsA, controlPointsB;
        getCurveControlPoints(curve0, out controlPointsA, out controlPointsB);
        // Output order is knot, first control, second control, repeated, ending with the last
        // knot.
        for(int i = 0; i < curve0.Length - 1; ++i) {
            result[j++] = curve0[i];
            result[j++] = controlPointsA[i];
            result[j++] = controlPointsB[i];
        }
        result[j++] = curve0[curve0.Length - 1];
        return result;
    }

    /// <summary>
    /// Get open-ended Bezier Spline Control Points.
    /// </summary>
    /// <param name="knots">Input Knot Bezier spline points.</param>
    /// <param name="firstControlPoints">Output First Control points
    /// array of knots.Length - 1 length.</param>
    /// <param name="secondControlPoints">Output Second Control points
    /// array of knots.Length - 1 length.</param>
    /// <exception cref="ArgumentNullException"><paramref name="knots"/>
    /// parameter must be not null.</exception>
    /// <exception cref="ArgumentException"><paramref name="knots"/>
    /// array must contain at least two points.</exception>
    public static void getCurveControlPoints(System.Windows.Point[] knots, out System.Windows.Point[] firstControlPoints, out System.Windows.Point[] secondControlPoints) {
        if(knots == null) throw new ArgumentNullException("knots");
        int n = knots.Length - 1;
        if(n < 1) throw new ArgumentException("At least two knot points required", "knots");
        // With two knots the control points sit at one third and two thirds of the segment; (0,0)
        // to (3,6) gives (1,2) and (2,4).
        if(n == 1) { // Special case: Bezier curve should be a straight line.
            firstControlPoints = new System.Windows.Point[1];
            // 3P1 = 2P0 + P3
            firstControlPoints[0].X = (2 * knots[0].X + knots[1].X) / 3;
            firstControlPoints[0].Y = (2 * knots[0].Y + knots[1].Y) / 3;
            secondControlPoints = new System.Windows.Point[1];
            // P2 = 2P1 – P0
            secondControlPoints[0].X = 2 * firstControlPoints[0].X - knots[0].X;
            secondControlPoints[0].Y = 2 * firstControlPoints[0].Y - knots[0].Y;
            return;
        }
        double[] rhs = new double[n];
        // Interior rows of the system: P1[i] + 4 P1[i+1] + P1[i+2] = 4 K[i] + 2 K[i+1]; the loop
        // runs only when n is at least 3.
        for(int i = 1; i < n - 1; ++i) rhs[i] = 4 * knots[i].X + 2 * knots[i + 1].X;
        // The first row has coefficient 2 on the diagonal, matching b = 2 in the solver.
        rhs[0] = knots[0].X + 2 * knots[1].X;
        // The last row is divided by 2 so its diagonal becomes 3.5, matching the solver's last
        // step.
        rhs[n - 1] = (8 * knots[n - 1].X + knots[n].X) / 2.0;
        // Get first control points X-values
        double[] x = GetFirstControlPoints(rhs);
        // The same rhs array is reused for Y, which is safe because the X solution was already
        // copied into x.
        for(int i = 1; i < n - 1; ++i) rhs[i] = 4 * knots[i].Y + 2 * knots[i + 1].Y;
        rhs[0] = knots[0].Y + 2 * knots[1].Y;
        rhs[n - 1] = (8 * knots[n - 1].Y + knots[n].Y) / 2.0;
        // Get first control points Y-values
        double[] y = GetFirstControlPoints(rhs);
        // Fill output arrays.
        firstControlPoints = new System.Windows.Point[n];
        secondControlPoints = new System.Windows.Point[n];
        for(int i = 0; i < n; ++i) {
            // First control point
            firstControlPoints[i] = new System.Windows.Point(x[i], y[i]);
            // Second control point
            if(i < n - 1)
                secondControlPoints[i] = new System.Windows.Point(2 * knots[i + 1].X - x[i + 1], 2 * knots[i + 1].Y - y[i + 1]);
            else
                secondControlPoints[i] = new System.Windows.Point((knots[n].X + x[n - 1]) / 2, (knots[n].Y + y[n - 1]) / 2);
        }
    }

    /// <summary>
    /// Solves a tridiagonal system for one of coordinates (x or y) of first Bezier control points.
    /// </summary>
    /// <param name="rhs">Right hand side vector.</param>
    /// <returns>Solution vector.</returns>
    private static double[] GetFirstControlPoints(double[] rhs) {
        int n = rhs.Length;
        double[] x = new double[n]; // Solution vector.
        double[] tmp = new double[n]; // Temp workspace.
        // Diagonal values are 2 for the first row, 4 for the middle rows and 3.5 for the last; the
        // off-diagonals are 1.
        double b = 2.0;
        x[0] = rhs[0] / b;
        for(int i = 1; i < n; ++i) { // Decomposition and forward substitution.
            tmp[i] = 1 / b;
            // Thomas algorithm: the divisor for each row is its diagonal minus 1 over the previous
            // divisor; a single-row system skips the loop.
            b = (i < n - 1 ? 4.0 : 3.5) - tmp[i];
            x[i] = (rhs[i] - x[i - 1]) / b;
        }
        for(int i = 1; i < n; ++i)
            x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.
        return x;
    }
}
