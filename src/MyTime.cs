/*
 * Formats a millisecond count as colon-separated fields, rounding up to whole seconds. Hours apply
 * only when minutes is set, and days only when hours is also set. The leading field is unpadded
 * unless allNumbersInTwoDigits is true; every other field has two digits.
 */
using UnityEngine;

public class MyTime
{
    // 밀리세컨드 단위의 시간을 화면에 뿌리기 적합한 포멧으로 변환
    public static string ConvertMillisecondsToTimeFormat(long milliseconds, bool minutes = false, bool hours = false, bool days = false, bool allNumbersInTwoDigits = false)
    {
        // Rounds up, so 1500 ms becomes 2 seconds and 1 ms becomes 1.
        int seconds = Mathf.CeilToInt(milliseconds * 0.001f);

        if (minutes == true)
        {
            // For 3,725,000 ms with minutes and hours: 3725 seconds gives remainder_minutes 5 and
            // minutes_result 62, then remainder_hours 2 and hours_result 1, so the result is
            // "1:02:05".
            int remainder_minutes = seconds % 60;
            int minutes_result = Mathf.CeilToInt((seconds - remainder_minutes) / 60.0f);

            if (hours == true)
            {
                int remainder_hours = minutes_result % 60;
                int hours_result = Mathf.CeilToInt((minutes_result - remainder_hours) / 60.0f);

                if (days == true)
                {
                    int remainder_days = hours_result % 24;
                    // For 90,000,000 ms with every flag: hours_result 25 gives remainder_days 1
                    // and days_result 1, so the result is "1:01:00:00".
                    int days_result = Mathf.CeilToInt((hours_result - remainder_days) / 24.0f);

                    return (allNumbersInTwoDigits == false ? days_result.ToString() : days_result.ToString("00")) + ":"
                        + remainder_days.ToString("00") + ":"
                        + remainder_hours.ToString("00") + ":"
                        + remainder_minutes.ToString("00");
                }
                else
                {
                    return (allNumbersInTwoDigits == false ? hours_result.ToString() : hours_result.ToString("00")) + ":"
                        + remainder_hours.ToString("00") + ":"
                        + remainder_minutes.ToString("00");
                }
            }
            else
            {
                return (allNumbersInTwoDigits == false ? minutes_result.ToString() : minutes_result.ToString("00")) + ":"
                    + remainder_minutes.ToString("00");
            }
        }
        else
        {
            // Seconds only: 5000 ms gives "5", or "05" when allNumbersInTwoDigits is true.
            return allNumbersInTwoDigits == false ? seconds.ToString() : seconds.ToString("00");
        }
    }
}
