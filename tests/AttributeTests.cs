/*
 * Checks that an XP attribute with thresholds 0, 500 and 2000 reports the level reached (499 gives
 * 1, 500 gives 2) and that changes past either end clamp the value to 0 or 2000.
 */
using UnityEngine;
using Xunit;

public class AttributeTests
{
	[Fact]
	public void XpValueGivesItsLevelAndIsClampedAtBothEnds()
	{
		PlayerLoop.Reset();
		ValueLevelAttributeUtil xp = new GameObject("XP").AddComponent<ValueLevelAttributeUtil>();
		xp.levels = new[] { 0f, 500f, 2000f };
		xp.maximumValue = 2000f;

		xp.SetAttributeVaule(499f);
		Assert.Equal(1, xp.GetCurrentLevel());
		xp.IncreaseAttributeByValue(1f);
		Assert.Equal(2, xp.GetCurrentLevel());
		xp.IncreaseAttributeByValue(10000f);
		Assert.Equal(2000f, xp.GetCurrentValue());
		Assert.Equal(3, xp.GetCurrentLevel());
		xp.DecreaseAttributeByValue(5000f);
		Assert.Equal(0f, xp.GetCurrentValue());
		PlayerLoop.Reset();
	}
}
