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
        int num = 0;
        double[,] array = new double[10, 10];
        for (num = 0; num <= 6; num++)
        {
            xi[num] = 0.0;
            yi[num] = 0.0;
        }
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
        num = 1;
        while (num <= 5)
        {
            array[num, 1] = Math.Pow(xi[num], 4.0);
            array[num, 2] = Math.Pow(xi[num], 3.0);
            array[num, 3] = Math.Pow(xi[num], 2.0);
            array[num, 4] = xi[num];
            array[num, 5] = 1.0;
            array[num, 6] = yi[num];
            num++;
        }
        eliminate(array);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public double GetValue(double x)
    {
        return a[4] * Math.Pow(x, 4.0) + a[3] * Math.Pow(x, 3.0) + a[2] * Math.Pow(x, 2.0) + a[1] * x + a[0];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void eliminate(double[,] ko)
    {
        for (int i = 1; i <= 5; i++)
        {
            int num = i;
            int num2 = i + 1;
            for (int j = num2; j <= 5; j++)
            {
                if (Math.Abs(ko[j, i]) > Math.Abs(ko[num, i]))
                {
                    num = j;
                }
            }
            for (int num3 = i; num3 <= 6; num3++)
            {
                double num4 = ko[i, num3];
                ko[i, num3] = ko[num, num3];
                ko[num, num3] = num4;
            }
            num2 = i + 1;
            for (int j = num2; j <= 5; j++)
            {
                for (int num3 = 6; num3 >= i; num3--)
                {
                    ko[j, num3] -= ko[i, num3] * ko[j, i] / ko[i, i];
                }
            }
        }
        substitute(ko);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void substitute(double[,] ko)
    {
        double num = 0.0;
        double[] array = new double[10];
        for (int i = 1; i <= 6; i++)
        {
            array[i] = 0.0;
        }
        for (int j = 5; j >= 1; j--)
        {
            num = 0.0;
            int num2 = j + 1;
            for (int i = num2; i <= 5; i++)
            {
                num += ko[j, i] * array[i];
            }
            array[j] = (ko[j, 6] - num) / ko[j, j];
        }
        for (int j = 1; j <= 5; j++)
        {
            a[5 - j] = array[j];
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
