/*
 * Checks the game clock's date text and its one-shot timed callbacks, both on TimeControl; the
 * second test uses the scene's shared instance.
 */
using UnityEngine;
using Xunit;

[Collection("Scene")]
public class TimeControlTests
{
    [Fact]
    public void CalendarHasThirtyDayMonthsInA365DayYear()
    {
        TimeControl tc = new TimeControl { NowTime = 737299 };
        tc.UpdateTime();
        Assert.Equal("2020-01-01", tc.NowTimeString);

        // 737659 is 360 days after the day that prints 2020-01-01, so with thirty-day months it is
        // twelve whole months on. The month reads 13 instead of rolling into 2021.
        tc = new TimeControl { NowTime = 737300 + 359 };
        tc.UpdateTime();
        Assert.Equal("2020-13-01", tc.NowTimeString);
    }

    [Fact]
    public void TickFiresOnceAfterItsTimeAndARemovedTickNever()
    {
        // The scene's clock, counted down by ClientObject each frame.
        TimeControl tc = TimeControl.TC;
        int fired = 0, removedFired = 0;
        CallbackEvent removed = () => removedFired++;
        StandIn.Step();
        tc.AddTick(() => fired++, 0.1f);
        tc.AddTick(removed, 0.1f);
        // The second tick is removed before any frame passes, so it must never fire, while its
        // twin fires once.
        tc.RemoveTick(removed);

        float start = Time.time;
        while (Time.time - start < 0.3f)
        {
            StandIn.Step();
            // Both ticks wait 0.1 s, so nothing may have fired in the first 0.05 s.
            if (Time.time - start < 0.05f)
            {
                Assert.Equal(0, fired);
            }
        }
        Assert.Equal(1, fired);
        Assert.Equal(0, removedFired);
    }
}
