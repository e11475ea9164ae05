using UnityEngine;
using Xunit;

public class TimeControlTests
{
    [Fact]
    public void CalendarHasThirtyDayMonthsInA365DayYear()
    {
        TimeControl tc = new TimeControl { NowTime = 737299 };
        tc.UpdateTime();
        Assert.Equal("2020-01-01", tc.NowTimeString);

        tc = new TimeControl { NowTime = 737300 + 359 };
        tc.UpdateTime();
        Assert.Equal("2020-13-01", tc.NowTimeString);
    }

    [Fact]
    public void TickFiresOnceAfterItsTimeAndARemovedTickNever()
    {
        TimeControl tc = new TimeControl();
        int fired = 0, removedFired = 0;
        CallbackEvent removed = () => removedFired++;
        tc.AddTick(() => fired++, 0.1f);
        tc.AddTick(removed, 0.1f);
        tc.RemoveTick(removed);

        StandIn.Step();
        float start = Time.time;
        while (Time.time - start < 0.3f)
        {
            StandIn.Step();
            tc.UpdateTick();
            if (Time.time - start < 0.05f)
            {
                Assert.Equal(0, fired);
            }
        }
        Assert.Equal(1, fired);
        Assert.Equal(0, removedFired);
    }
}
