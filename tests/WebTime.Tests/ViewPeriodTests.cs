/*
 * Checks ViewPeriod's named periods, intersection, overlap test and union on three dates one month
 * apart, where a null start or end stands for an open end.
 */
using System;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace WebTime.Tests
{
    public class ViewPeriodTests
    {
        static readonly DateTime A = new DateTime(2020, 1, 1), B = new DateTime(2020, 2, 1), C = new DateTime(2020, 3, 1);

        [Fact]
        public void AlwaysIntersectedWithIntervalGivesTheInterval()
        {
            ViewPeriod vp = ViewPeriod.Always.Intersect(A, B);
            Assert.Equal(A, vp.NullableStart);
            Assert.Equal(B, vp.NullableEnd);
        }

        [Fact]
        public void NamedPeriodsLeaveOpenEndsUnspecified()
        {
            Assert.True(ViewPeriod.Now.IsNow);
            Assert.True(ViewPeriod.NowUntilForever.StartIsNow);
            Assert.Null(ViewPeriod.NowUntilForever.NullableEnd);
            Assert.Null(ViewPeriod.UntilNow.NullableStart);
            Assert.True(ViewPeriod.UntilNow.EndIsNow);
            Assert.Null(ViewPeriod.Always.NullableStart);
            // A start of DateTime.MinValue is reported as a null start, the same as an open start.
            Assert.Null(ViewPeriod.FromDateTime(DateTime.MinValue, B).NullableStart);
        }

        [Theory]
        [InlineData(0, 1, true)]
        [InlineData(1, 2, false)]
        public void IntersectionIsHalfOpen(int start, int end, bool expected)
        {
            DateTime[] t = { A, B, C };
            // The period A to B overlaps A to B but not B to C, so the end B itself is excluded.
            Assert.Equal(expected, ViewPeriod.FromDateTime(A, B).IsIntersecting(t[start], t[end]));
        }

        [Fact]
        public void UnionKeepsOpenEnds()
        {
            // The union of an open-start period and A to C keeps the open start and takes the
            // later end, C.
            ViewPeriod vp = new ViewPeriod(null, B).Union(new ViewPeriod(A, C));
            Assert.Null(vp.NullableStart);
            Assert.Equal(C, vp.NullableEnd);
        }
    }
}
