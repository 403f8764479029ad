/*
 * Seeds two MersenneTwister instances with 42, checks that each one's first 32-bit draw equals a
 * fixed value, and then checks that both produce identical sequences.
 */
using NUnit.Framework;

using NPack;

public class TestMersenneTwister : TestScript
{
    private const int SEED = 42;
    private const int FIRST_VALUE_EXPECTED = 1608637542;
    private const int SECOND_VALUE_EXPECTED = 32;
    MersenneTwister _twister1;
    MersenneTwister _twister2;

    public override void SetUp()
    {
        _twister1 = new MersenneTwister(SEED);
        _twister2 = new MersenneTwister(SEED);
    }

    public TestMethodState Test1(TestMethodState testMethod)
    {
        Assert.AreEqual((uint)FIRST_VALUE_EXPECTED, _twister1.NextUInt32(), "Twister 1 incorrect first value");
        Assert.AreEqual((uint)FIRST_VALUE_EXPECTED, _twister2.NextUInt32(), "Twister 2 incorrect first value");

        // Each twister has already drawn once, so these compare the 2nd through 101st outputs.
        for (int i = 0; i < 100; ++i)
            Assert.AreEqual(_twister1.Next(), _twister2.Next(), "Twister not the same occurence" + i);
		
		return testMethod.Complete();
    }
}
