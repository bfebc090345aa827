/*
 * Fits the unique quartic polynomial through five points and evaluates it.
 * gleichungssystem_aufstellen loads the points and builds a 5×6 augmented matrix; eliminate
 * reduces it with partial pivoting and then calls substitute, which back-solves and stores the
 * coefficients in a. Before the first fit a is all zero, so GetValue returns 0.
 */
using System;
using System.Runtime.CompilerServices;

namespace TORLATIX.LaserScan;

internal class clsFktThrough5Points
{
    private double[] a;

    private double[] xi;

    private double[] yi;

    private int paz;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void gleichungssystem_aufstellen(double[] XValues, double[] YValues)
    {
        int i = 0;
        double[,] ko = new double[10, 10];
        for (i = 0; i <= paz + 1; i++)
        {
            xi[i] = 0.0;
            yi[i] = 0.0;
        }
        // Rows are 1-based, leaving index 0 unused. Each input array needs at least five entries,
        // and only the first five are read.
        xi[1] = XValues[0];
        yi[1] = YValues[0];
        xi[2] = XValues[1];
        yi[2] = YValues[1];
        xi[3] = XValues[2];
        yi[3] = YValues[2];
        xi[4] = XValues[3];
        yi[4] = YValues[3];
        xi[5] = XValues[4];
        yi[5] = YValues[4];
        i = 1;
        while (i <= paz)
        {
            ko[i, 1] = Math.Pow(xi[i], 4.0);
            ko[i, 2] = Math.Pow(xi[i], 3.0);
            ko[i, 3] = Math.Pow(xi[i], 2.0);
            ko[i, 4] = xi[i];
            ko[i, 5] = 1.0;
            // Column paz + 1 (6) holds the right-hand side y, beside the powers x^4 down to x^0.
            ko[i, 6] = yi[i];
            i++;
        }
        eliminate(ko);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public double GetValue(double x)
    {
        return a[4] * Math.Pow(x, 4.0) + a[3] * Math.Pow(x, 3.0) + a[2] * Math.Pow(x, 2.0) + a[1] * x + a[0];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void eliminate(double[,] ko)
    {
        for (int i = 1; i <= paz; i++)
        {
            int pivot = i;
            for (int j = i + 1; j <= paz; j++)
            {
                if (Math.Abs(ko[j, i]) > Math.Abs(ko[pivot, i]))
                {
                    pivot = j;
                }
            }
            for (int k = i; k <= paz + 1; k++)
            {
                double swap = ko[i, k];
                ko[i, k] = ko[pivot, k];
                ko[pivot, k] = swap;
            }
            for (int j = i + 1; j <= paz; j++)
            {
                for (int k = paz + 1; k >= i; k--)
                {
                    // k runs downward so ko[j, i], the row factor, is read unchanged for every
                    // column and is zeroed only in the last step (k = i).
                    ko[j, k] -= ko[i, k] * ko[j, i] / ko[i, i];
                }
            }
        }
        substitute(ko);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void substitute(double[,] ko)
    {
        double sum = 0.0;
        double[] x = new double[10];
        for (int i = 1; i <= paz + 1; i++)
        {
            x[i] = 0.0;
        }
        for (int j = paz; j >= 1; j--)
        {
            sum = 0.0;
            for (int i = j + 1; i <= paz; i++)
            {
                sum += ko[j, i] * x[i];
            }
            // Repeated x values make ko[j, j] zero. Double division then gives infinity or NaN
            // rather than throwing.
            x[j] = (ko[j, paz + 1] - sum) / ko[j, j];
        }
        for (int j = 1; j <= paz; j++)
        {
            // x[1] is the x^4 coefficient, so the order is reversed: x[1]→a[4] through x[5]→a[0],
            // matching GetValue.
            a[paz - j] = x[j];
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public clsFktThrough5Points()
    {
        a = new double[10];
        xi = new double[10];
        yi = new double[10];
        paz = 5;
    }
}
