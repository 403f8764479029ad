/*
 * Test fixture that sets up Utils and has one scene test that completes without assertions.
 */
using UnityEngine;
using NUnit.Framework;

public class TestSceneReader : TestScript {

	public TestSceneReader()
		: base()
	{

	}
	
	public override void SetUp()
	{
		Utils.initialize( ) ;
	}
	
	public TestMethodState ReaderSceneTest(TestMethodState testMethod)
	{
		return testMethod.Complete();
	}	
}
