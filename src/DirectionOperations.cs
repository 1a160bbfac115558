/*
 * Converts between Direction values, unit vectors and 2x2 matrices, relative to a shared world
 * rotation. WORLD_ROTATION_MATRIX is static mutable state. WorldDirection and every call passing
 * considerWorldRotation true read its current value, so their results change after
 * RotateWorldRotationMatrix or SetWorldRotationMatrix runs. Both of those broadcast
 * WORLD_ROTATION_MATRIX_UPDATED through GameEventManager with the new matrix.
 */
using UnityEngine;
using MathResources;

public class DirectionOperations {
    public static Matrix2x2 DOWN_MATRIX = new Matrix2x2(1, 0, 0, 1);
    public static Matrix2x2 UP_MATRIX = new Matrix2x2(-1, 0, 0, -1);
    public static Matrix2x2 RIGHT_MATRIX = new Matrix2x2(0, -1, 1, 0);
    public static Matrix2x2 LEFT_MATRIX = new Matrix2x2(0, 1, -1, 0);
    public static Matrix2x2 COUNTER_CLOCKWISE_ROTATION = new Matrix2x2(0, -1, 1, 0);
    public static Matrix2x2 CLOCKWISE_ROTATION = new Matrix2x2(0, 1, -1, 0);
    public static Matrix2x2 DOUBLE_CLOCKWISE_ROTATION = new Matrix2x2(-1, 0, 0, -1);
    /// <summary>
    /// Starts as the identity matrix. RotateWorldRotationMatrix composes onto it, and
    /// SetWorldRotationMatrix replaces it.
    /// </summary>
    public static Matrix2x2 WORLD_ROTATION_MATRIX = DOWN_MATRIX;

    public static Direction WorldDirection() {
        return VectorToDirection(Vector2.down, true);
    }

    public static Direction Matrix2x2ToDirection(Matrix2x2 matrix2x2)
    {
        return VectorToDirection(Vector2.down * matrix2x2, false);
    }

    /// <summary>
    /// Maps a direction to a z angle in degrees: RIGHT gives asin(1) = 90 and LEFT gives -90. When
    /// x is zero, asin cannot tell up from down, so acos(-y) is used: UP gives 180, DOWN gives 0,
    /// and NONE gives 90.
    /// </summary>
    public static float GetRotationInZFromDirection(Direction direction)
    {
        Vector2 vector = DirectionToVector(direction);
        float asin = Mathf.Asin(vector.x);
        if(vector.x == 0)
        {
            asin = Mathf.Acos(-vector.y);
        }
        return asin * Mathf.Rad2Deg;
    }

    public static Vector2 DirectionToVector(Direction direction, bool considerWorldRotation = false) {

        // Directions outside the four cases, such as NONE, leave the zero vector.
        Vector2 vector = Vector2.zero;

        switch(direction)
        {
            case Direction.RIGHT:
                vector = Vector2.right;
            break;
            case Direction.LEFT:
                vector = Vector2.left;
            break;
            case Direction.UP:
                vector = Vector2.up;
            break;
            case Direction.DOWN:
                vector = Vector2.down;
            break;
        }

        if (considerWorldRotation) {
            return vector * WORLD_ROTATION_MATRIX;
        } else {
            return vector;
        }
    }

    public static Direction VectorToDirection(Vector2 vector, bool considerWorldRotation = false) {

        if (considerWorldRotation) {
            vector *= WORLD_ROTATION_MATRIX;
        }

        Direction direction = Direction.NONE;

        Vector2 normalizedVector = vector.normalized;

        // Any nonzero x wins over y, so (0.1, 5) gives RIGHT. Only a vector whose x is exactly
        // zero is judged by y, and the zero vector gives NONE.
        if (normalizedVector.x != 0) {
            if (normalizedVector.x > 0) {
                direction = Direction.RIGHT;
            } else if (normalizedVector.x < 0) {
                direction = Direction.LEFT;
            }
        } else {
            if (normalizedVector.y > 0) {
                direction = Direction.UP;
            } else if (normalizedVector.y < 0) {
                direction = Direction.DOWN;
            }

        }

        return direction;

    }

    public static void RotateWorldRotationMatrix(Matrix2x2 newMatrix2x2)
    {
        WORLD_ROTATION_MATRIX = WORLD_ROTATION_MATRIX * newMatrix2x2;

        // Turns the applied rotation into an audio parameter: clockwise gives 1, counter-clockwise
        // -1, double 2, and any other matrix 0.
        float value = 0;

        if(newMatrix2x2 == CLOCKWISE_ROTATION)
        {
            value = 1;
        }else if(newMatrix2x2 == COUNTER_CLOCKWISE_ROTATION)
        {
            value = -1;
        }
        else if (newMatrix2x2 == DOUBLE_CLOCKWISE_ROTATION)
        {
            value = 2;
        }

        Debug.Log("nEW wORLD rOTATION mATRIX: " + WORLD_ROTATION_MATRIX.ToString());
        GameEventManager.Instance.DispatchEvent(RotationEvent.WORLD_ROTATION_MATRIX_UPDATED, WORLD_ROTATION_MATRIX);
        AudioManager.Instance.OnWorldRotationParameterFinal(value);
    }

    public static void ResetWorldRotationMatrix(Matrix2x2 newMatrix2x2)
    {
    }

    public static void SetWorldRotationMatrix(Matrix2x2 newMatrix2x2)
    {
        // Replaces the matrix outright and, unlike RotateWorldRotationMatrix, sends no audio
        // update.
        WORLD_ROTATION_MATRIX = newMatrix2x2;

        GameEventManager.Instance.DispatchEvent(RotationEvent.WORLD_ROTATION_MATRIX_UPDATED, WORLD_ROTATION_MATRIX);
    }
}
