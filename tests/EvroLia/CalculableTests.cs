using System;
using EvroLia.Calculable;
using Xunit;

namespace Tests.EvroLia;

public class CalculableTests
{
    [Fact]
    public void WrapperArithmeticWorksForEveryNumberType()
    {
        NumberTypeWrapper<byte> b = (byte)12;
        Assert.Equal((byte)15, (byte)(b + (byte)3));
        NumberTypeWrapper<short> s = (short)-7;
        Assert.Equal((short)-21, (short)(s * (short)3));
        NumberTypeWrapper<int> i = 100;
        Assert.Equal(33, (int)(i / 3));
        NumberTypeWrapper<float> f = 1.5f;
        Assert.Equal(-0.5f, (float)(f - 2f));
        NumberTypeWrapper<double> d = 1.0;
        Assert.Equal(0.25, (double)(d / 4.0));
        NumberTypeWrapper<decimal> m = 0.1m;
        Assert.Equal(0.3m, (decimal)(m + 0.2m));
    }

    [Fact]
    public void SmallIntegerTypesWrapAround()
    {
        Assert.Equal((byte)44, NumberTypeWrapper<byte>.Add(200, 100));
        Assert.Equal((byte)254, NumberTypeWrapper<byte>.Subtract(3, 5));
        Assert.Equal(short.MinValue, NumberTypeWrapper<short>.Add(short.MaxValue, 1));
    }

    [Fact]
    public void DivisionByZeroThrowsForIntegersOnly()
    {
        Assert.Throws<DivideByZeroException>(() => NumberTypeWrapper<int>.Divide(1, 0));
        Assert.Throws<DivideByZeroException>(() => NumberTypeWrapper<decimal>.Divide(1m, 0m));
        Assert.Equal(double.PositiveInfinity, NumberTypeWrapper<double>.Divide(1.0, 0.0));
    }

    [Fact]
    public void UnsupportedTypeIsRefusedOnFirstUse()
    {
        Assert.Throws<InvalidCastException>(() => NumberTypeWrapper<long>.Add(1L, 2L));
    }
}
