/*
 * Snaps direction vectors onto a few fixed directions. FourWayNormalized keeps only the dominant
 * axis as ±1; SixWayNormalized and EightWayNormalized reduce each axis to its sign and, when both
 * axes are non-zero and normalizeDiagonal is set, replace them with fixed diagonal values.
 */
using UnityEngine;

public static class MotionUtil
{
    public const float NormalizedDiagonal = 0.7071f;
    public const float NormalizedUpwardsVerticalDiagonal = 0.5f;
    

    public static Vector2 FourWayNormalized(Vector2 direction){
        // Ties go to the vertical branch: (1, 1) becomes (0, 1) and (0, 0) stays (0, 0).
        if(Mathf.Abs(direction.x) > Mathf.Abs(direction.y)){
            direction.y = 0;
            direction.x = direction.x < 0 ? -1 : direction.x > 0 ? 1 : 0;
        }else{
            direction.x = 0;
            direction.y = direction.y < 0 ? -1 : direction.y > 0 ? 1 : 0;
        }

        return direction;
    }

    public static Vector2 SixWayNormalized(Vector2 normalizedDirection, bool facingRight, bool normalizeDiagonal = true)
    {
        //Just so no input defaults facing direction
        float x = normalizedDirection.x;
        // A zero x takes the facing side, so (0, 1) facing left becomes (-0.7071, 0.7071).
        if(x == 0){
            x = facingRight ? 1 : -1;
        }else{
            x = Normalize(normalizedDirection.x);
        }
        float y = Normalize(normalizedDirection.y);

        if((x != 0 && y != 0) && normalizeDiagonal){
            x = NormalizeDiagonal(x);
            y = NormalizeDiagonal(y);
        }

        return new Vector2(x, y);
    }

    public static Vector2 EightWayNormalized(Vector2 normalizedDirection, bool normalizeDiagonal = true)
    {
        float x = Normalize(normalizedDirection.x);
        float y = Normalize(normalizedDirection.y);

        if((x != 0 && y != 0) && normalizeDiagonal){
            // Upward diagonals become (±0.5, 1) and downward ones (±0.7071, -0.7071); y is set
            // first and x then reads the new y's sign.
            y = y > 0 ? Normalize(y) : NormalizeDiagonal(y);
            x = y > 0 ? NormalizeDiagonalX(x) : NormalizeDiagonal(x);
        }

        return new Vector2(x, y);
    }

    /// <summary>
    /// Returns -1 or 1 by sign and leaves zero unchanged.
    /// </summary>
    static float Normalize(float value){
        if (value < 0.0f)
        {
            value = -1.0f;
        }
        else if (value > 0.0f)
        {
            value = 1.0f;
        }

        return value;
    }

    static float NormalizeDiagonal(float value){
        if(value < 0.0f)
        {
            value = -NormalizedDiagonal;
        }else if(value > 0.0f){
            value = NormalizedDiagonal;
        }

        return value;
    }

    static float NormalizeDiagonalX(float value){
        if(value < 0.0f)
        {
            value = -NormalizedUpwardsVerticalDiagonal;
        }else if(value > 0.0f){
            value = NormalizedUpwardsVerticalDiagonal;
        }

        return value;
    }

    

}
