/*
 * Describes one room placed on a grid: its item model, size, bottom-left position, status, build
 * timing, floor and wall item ids, and the friends helping to build it. A static counter hands out
 * ids. The constructor that takes no id draws the next one, and the constructor that takes an
 * explicit id pushes the counter past it so later automatic ids do not collide. Both constructors
 * go through SetParameter, which also derives the finish price and helper limit from the model.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomInformation {
	
	/// <summary>
	/// The next id to hand out, shared by all instances; it starts at 1.
	/// </summary>
	private static uint			uniqueRoomId = 1;
	
	public uint					Id;
    public ItemModel            Model;
	/// <summary>
	/// Copied from Model.priceToFinish, or 0 when there is no model.
	/// </summary>
	public int					PriceToFinish;
	public uint					SizeX;
	public uint					SizeY;
	public Vector2				Position;
	public Room.RoomStatus		Status;
	public int					Rotated;
	public bool                 PositionOk;
    /// <summary>
    /// Ids of friends helping; GetFriendHelpersCount treats a null list as zero helpers.
    /// </summary>
    public List<uint>           ListFriendIdHelpers;

    /// <summary>
    /// Build duration in seconds, per the constructor's durationInSec parameter.
    /// </summary>
    public double                Duration;
    public double                StartTime;

	public uint					FloorItemId;
	public uint					UpLeftWallId;
	public uint					UpRightWallId;
	public uint					DownLeftWallId;
	public uint					DownRightWallId;
	
	/// <summary>
	/// Copied from model.buildmaxfriends, or 0 when there is no model; IsMoreFriendHelperAllowed
	/// compares against it.
	/// </summary>
	public int					MaxHelpers;
	
	public bool					ScreenShotOnceOver;
	
	/// <summary>
	/// Lets loading code reset or raise the shared counter directly.
	/// </summary>
	public static uint UniqueRoomId
	{
		get
		{
			return uniqueRoomId;
		}
		set
		{
			uniqueRoomId = value;
		}
	}
	
	/// <summary> 
	/// Initializes a new instance of the <see cref="RoomInformation"/> class. 
	/// </summary>
	/// <param name='model'> 
	/// Item model
	/// </param>
	/// <param name='sizeX'> 
	/// X size
	/// </param>
	/// <param name='sizeY'> 
	/// Y size
	/// </param>
	/// <param name='pos'> 
	/// Position (bottom-left corner of the room)
	/// </param>
    public RoomInformation(
		ItemModel model, 
		uint sizeX, 
		uint sizeY, 
		Vector2 pos, 
		Room.RoomStatus status, 
        double durationInSec,
        double startTime,
		uint floorId = 384u,
		uint upLeft = 385u,
		uint upRight = 385u,
		uint downLeft = 385u,
		uint downRight = 385u
		) 
	{
		// Post-increment: the room takes the current counter value and the counter moves on by
		// one.
		SetParameter(	uniqueRoomId++, 
						model, 
						sizeX, 
						sizeY, 
						pos, 
						status, 
                        durationInSec,
                        startTime,
						floorId, 
						upLeft, 
						upRight, 
						downLeft, 
						downRight
		);	
	}
	
    public RoomInformation(
		uint id,
		ItemModel model, 
		uint sizeX, 
		uint sizeY, 
		Vector2 pos, 
		Room.RoomStatus status, 
        double durationInSec,
        double startTime,
        uint floorId = 384u,
		uint upLeft = 385u,
		uint upRight = 385u,
		uint downLeft = 385u,
		uint downRight = 385u
		) 
	{
		// Keeps automatic ids above every explicit one. With the counter at 5, id 9 sets it to 10,
		// while id 3 leaves it at 5. uint.MaxValue is excluded because adding 1 would wrap to 0.
		if (id >= uniqueRoomId && id != uint.MaxValue)
		{
			uniqueRoomId = id + 1;
		}
		
		SetParameter(	id, 
						model, 
						sizeX, 
						sizeY, 
						pos, 
						status, 
                        durationInSec,
                        startTime,
                        floorId, 
						upLeft, 
						upRight, 
						downLeft, 
						downRight
		);	
	}
	
	/// <summary>
	/// Also resets per-room state: PositionOk true, Rotated 0 and a fresh, empty helper list. This
	/// runs the same way for both constructors.
	/// </summary>
	private void SetParameter (
		uint id, 
		ItemModel model, 
		uint sizeX, 
		uint sizeY, 
		Vector2 pos, 
		Room.RoomStatus status,
        double durationInSec,
        double startTime,
		uint floorId,
		uint upLeft,
		uint upRight,
		uint downLeft,
		uint downRight)
	{
		Id = id;
		Model = model;
		SizeX = sizeX;
		SizeY = sizeY;
		Position = pos;
		Status = status;
		
		Duration = durationInSec;
		StartTime = startTime;
		
		FloorItemId = floorId;
		UpLeftWallId = upLeft;
		UpRightWallId = upRight;
		DownLeftWallId = downLeft;
		DownRightWallId = downRight;
		
		PositionOk = true ;
	    if (Model != null)
            PriceToFinish = Model.priceToFinish;
        else
            PriceToFinish = 0;
		
		Rotated = 0;
        if (model != null)
		    MaxHelpers = model.buildmaxfriends;
        else
            MaxHelpers = 0;
		ListFriendIdHelpers = new List<uint>() ;
	}
	
	/// <summary>
	/// Replaces the current id with a fresh one from the shared counter and advances the counter.
	/// </summary>
	public void InitId()
	{
		Id = uniqueRoomId++;
	}
	
	/// <summary>
    /// Determines whether instance contains the given position.
    /// </summary>
    /// <param name='position'>
    /// Position.
    /// </param>
    /// <returns>
    /// <c>true</c> if this instance contains position; otherwise, <c>false</c>.
    /// </returns>
    public bool ContainsPos(Vector2 position)
    {
        // The range is half-open on both axes. With Position (2,3) and size 4x2, x must be in
        // [2,6) and y in [3,5), so (6,3) lies outside.
        return (position.x >= Position.x && position.x < Position.x + SizeX && position.y >= Position.y && position.y < Position.y + SizeY);
    }
	public int GetFriendHelpersCount( )
	{
		int nb = 0;
		if ( ListFriendIdHelpers != null )
		{
			nb = ListFriendIdHelpers.Count;
		}
		return nb;
	}
	public bool IsMoreFriendHelperAllowed( )
	{
		bool b = false;
		
		// Strictly greater, so a room with MaxHelpers 2 accepts a new helper at 0 or 1 helpers but
		// not at 2. A MaxHelpers of 0 never allows one.
		b = ( MaxHelpers > GetFriendHelpersCount( ) );
		
		return b;
	}
}
