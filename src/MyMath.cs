using UnityEngine;

public class MyMath
{
    // 확률 계산기. successRate 확률로 계산하여 Bool 타입 반환(true 확률...)
    public static bool HitChance(float successRate)
    {
        // Random.value can return exactly 1, so the first check makes a rate of 1 or more always
        // succeed. A rate of 0 or less never succeeds.
        if (successRate >= 1.0f || Random.value < successRate)
            return true;
        else
            return false;
    }

    // 벡터를 앵글로 환산
    public static float ConvertVector2ToAngle(Vector2 direction)
    {
        // Measured clockwise from +Y: (1,0) gives 90 and (0,-1) gives 180.
        return Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
    }


    public static float ConvertVector3ToAngle(Vector3 direction)
    {
        return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
    }

    // float를 정수 퍼센티지로 변경. 0.1 > 10%
    public static int ConvertFloatToPercentage(float number)
    {
        // Rounds to two decimals first, so 0.456 gives 46.
        return Mathf.RoundToInt(float.Parse(number.ToString("F2")) * 100.0f);
    }
}
