/*
 * Checks that ItemsReader loads at least one item and that every item's nameResources resolves to
 * an asset under Models/960x640 through Resources.Load. Any missing asset fails the test and
 * reports the item id and resource name.
 */
using UnityEngine;
using NUnit.Framework;

public class TestItemReader : TestScript {

	public TestItemReader()
		: base()
	{

	}
	
	public override void SetUp()
	{
		Utils.initialize( ) ;
	}
	
	// Test readers of assets
	public TestMethodState testReader(TestMethodState testMethod)
	{
		ItemsReader _items = new ItemsReader();
		
		Assert.IsTrue(_items.listItemModel.Count > 0, "Nb items = 0");
		
		
		Object resAsset = null;
		
		foreach ( ItemModel item in _items.listItemModel )
		{
			// The same folder prefix is used for every item; a null result fails the assertion
			// below.
			resAsset = Resources.Load("Models/960x640/" + item.nameResources);                
            Assert.IsNotNull(resAsset, "Item id " + item.id + " is null. Res : " + item.nameResources);
			resAsset = null ;
		}
		return testMethod.Complete();
	}
}
