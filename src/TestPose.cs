/*
 * Checks that placing furniture on a fresh 10 by 10 grid blocks the right quarters. SetUp builds
 * the grid and a room at the origin before each test. Each test then creates an object through the
 * factory at (0,0), adds it to Main and asserts on quarter walkability. The sofa test also toggles
 * edition mode around a rotation to see the footprint follow the new orientation.
 */
using UnityEngine;
using MelviFen.Unity;
using NUnit.Framework;

public class TestPose : TestScript {
	
	public override void SetUp() {
		Utils.initialize();
		Main.Instance.InitRenderer();
		Main.Instance.createGrid(10,10);
		Main.Instance.AddRoom(0, new ItemModel(), 10, 10, Vector2.zero, Room.RoomStatus.COMPLETE, 0, 0, 0);		
	}
	
	public TestMethodState chairPose (TestMethodState testMethod) {
		ItemModel chairItem = new ItemModel(1,"item_chair","ITEMS_elements_chair_001_mc_chair_001",9);
		Element chair = ObjectFactory.instance.createObject(chairItem,Vector2.zero,"front1");
		Main.Instance.AddElement(chair);
		
		// These quarters must turn unwalkable: a 2 by 2 footprint starting at the origin.
		Vector2[] expectedWalkables = new Vector2[4] {
			new Vector2(0,0),
			new Vector2(0,1),
			new Vector2(1,0),
			new Vector2(1,1)
		};
		
		foreach (Vector2 vect in expectedWalkables) {
			Assert.IsFalse(Main.Instance.getQuarterAt(vect).walkable, "Quarter " + vect.ToString() + " walkable for chair");
		}
		return testMethod.Complete();
	}
	
	public TestMethodState sofaPose (TestMethodState testMethod) {
		ItemModel sofaItem = new ItemModel(2,"item_sofa","ITEMS_elements_sofa_001_mc_sofa_001",10);
		Element sofa = ObjectFactory.instance.createObject(sofaItem,Vector2.zero,"front1");
		Main.Instance.AddElement(sofa);
		
		// In front1 the sofa covers x 0 to 1 and y 0 to 3, so all eight quarters must be blocked.
		Vector2[] expectedWalkables = new Vector2[8] {
			new Vector2(0,0),
			new Vector2(0,1),
			new Vector2(0,2),
			new Vector2(0,3),
			new Vector2(1,0),
			new Vector2(1,1),
			new Vector2(1,2),
			new Vector2(1,3)
		};
		
		foreach (Vector2 vect in expectedWalkables) {
			Assert.IsFalse(Main.Instance.getQuarterAt(vect).walkable, "Quarter " + vect.ToString() + " walkable for sofa front1");
		}
		
		
		(sofa as EditableObject).setEditionMode(true);		
		(sofa as EditableObject).rotate();			
		(sofa as EditableObject).setEditionMode(false);
		
		// After rotating to front2, the 2 by 4 footprint becomes 4 by 2, covering x 0 to 3 and y 0
		// to 1.
		expectedWalkables = new Vector2[8] {
			new Vector2(0,0),
			new Vector2(0,1),
			new Vector2(1,0),
			new Vector2(1,1),
			new Vector2(2,0),
			new Vector2(2,1),
			new Vector2(3,0),
			new Vector2(3,1),
		};
		foreach (Vector2 vect in expectedWalkables) {
			Assert.IsFalse(Main.Instance.getQuarterAt(vect).walkable, "Quarter " + vect.ToString() + " walkable for sofa front2");
		}
		
		// Quarters that only the front1 footprint covered must be walkable again, showing the old
		// zone was released.
		expectedWalkables = new Vector2[4] {
			new Vector2(0,2),
			new Vector2(0,3),
			new Vector2(1,2),
			new Vector2(1,3),
		};
		foreach (Vector2 vect in expectedWalkables) {
			Assert.IsTrue(Main.Instance.getQuarterAt(vect).walkable, "Quarter " + vect.ToString() + " not walkable for sofa front2");
		}
		
		return testMethod.Complete();
	}
}
