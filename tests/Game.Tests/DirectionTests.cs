/*
 * Checks the static world rotation in DirectionOperations and a few math and string helpers. The
 * matrix is static and not among EngineTest's resets, so the rotation test starts from DOWN_MATRIX
 * and Dispose puts it back. Otherwise a rotated world would carry into later tests.
 */
using MathResources;
using UnityEngine;
using Xunit;

public class DirectionTests : EngineTest
{
    public override void Dispose()
    {
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        base.Dispose();
    }

    [Fact]
    public void WorldRotationTurnsGravityAndItsAngle()
    {
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        Assert.Equal(Direction.DOWN, DirectionOperations.WorldDirection());

        DirectionOperations.RotateWorldRotationMatrix(DirectionOperations.CLOCKWISE_ROTATION);
        Direction once = DirectionOperations.WorldDirection();
        // One clockwise turn is accepted as either horizontal direction; two turns from DOWN must
        // reach UP.
        Assert.True(once == Direction.LEFT || once == Direction.RIGHT);

        DirectionOperations.RotateWorldRotationMatrix(DirectionOperations.CLOCKWISE_ROTATION);
        Assert.Equal(Direction.UP, DirectionOperations.WorldDirection());
        // Angles are compared to three decimal places: UP must be 180° around z and RIGHT 90°.
        Assert.Equal(180f, DirectionOperations.GetRotationInZFromDirection(Direction.UP), 3);
        Assert.Equal(90f, DirectionOperations.GetRotationInZFromDirection(Direction.RIGHT), 3);
    }

    [Fact]
    public void VectorsMapToDirectionsWithXFirst()
    {
        // (0.3, -2) maps to RIGHT even though its y part is larger; a zero vector gives NONE.
        Assert.Equal(Direction.RIGHT, DirectionOperations.VectorToDirection(new Vector2(0.3f, -2f)));
        Assert.Equal(Direction.NONE, DirectionOperations.VectorToDirection(Vector2.zero));
        // (2.6, 1.4) snaps to (2.5, 1.5), the nearest points on the 0.5 grid.
        Assert.Equal(new Vector2(2.5f, 1.5f), Utilities.RoundToGrid(new Vector2(2.6f, 1.4f)));
        Assert.Equal(new[] { 1, 2, 3 }, Utilities.ParseVersionString("1.2.3"));
        Assert.Equal("XIV", 14.ToRoman());
        Assert.Equal("XX", 20.ToRoman());
        // 2900 is written as two thousands followed by CM for 900.
        Assert.Equal("MMCM", 2900.ToRoman());
    }
}
