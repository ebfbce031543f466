/*
 * Keeps one TCP connection to the game server and exchanges length-prefixed protobuf frames over
 * it. Connect opens the socket with a timeout and starts a background thread running ReadLoop,
 * which parses each frame and queues it; callers drain that queue with TryReceive. The Send…
 * methods each build one request object and pass it with its MessageId to Send, which serializes
 * it behind an 8-byte header and writes it under a lock. The m_bConnected flag is shared by both
 * threads and is cleared by Close, by the reader on a read error and by Send on a write error.
 */
using System;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Buffers.Binary;
using System.Collections.Generic;
using ProtoBuf;
using myth;

/// <summary>
/// Message ids that Send writes into the second header field and that TryReceive reports for
/// incoming frames. The values do not follow declaration order (36–37, then 50–54, then 38) and
/// some numbers are absent, so always refer to them by name.
/// </summary>
public static class MessageId
{
	public const int CheckSessionIDRequest = 1;
	public const int CheckSessionIDResponse = 2;
	public const int MailGetInfoRequest = 3;
	public const int MailProto = 4;
	public const int MailGetRewardRequest = 5;
	public const int MailGetRewardResponse = 6;
	public const int MailRemoveRequest = 7;
	public const int MailRemoveResponse = 8;
	public const int AccumulateLoginRewardRequest = 9;
	public const int AccumulateLoginRewardResponse = 10;
	public const int StageContinueRequest = 11;
	public const int StageStateProto = 12;
	public const int StartPveBattleRequest = 13;
	public const int BattleResultProto = 14;
	public const int SandboxChangeRequest = 15;
	public const int SandboxChangeResponse = 16;
	public const int SellCardRequest = 17;
	public const int SellCardResponse = 18;
	public const int CardTransformRequest = 19;
	public const int CardTransformResponse = 20;
	public const int NormalActGetItemRequest = 21;
	public const int NormalActivityItemsProto = 22;
	public const int ItemComposeRequest = 23;
	public const int ItemComposeResponse = 24;
	public const int DrawCardRequest = 25;
	public const int CardDrawedProto = 26;
	public const int GuideNextRequest = 27;
	public const int GuideNextResponse = 28;
	public const int CardDrawActivityListRequest = 29;
	public const int CardDrawActivitiesProto = 30;
	public const int HegemonyBattleRequest = 31;
	public const int HegemonyBattleResultProto = 32;
	public const int BaseResistanceBattleResultProto = 34;
	public const int StageStartRequest = 35;
	public const int BeachHeadTargetsRequest = 36;
	public const int BeachHeadTargetsProto = 37;
	public const int BeachHeadStationRequest = 50;
	public const int BeachHeadStationProto = 51;
	public const int BeachHeadOccupyRequest = 52;
	public const int BeachHeadOccupyProto = 53;
	public const int BaseResistanceBattleRequest = 54;
	public const int NormalActivityListRequest = 38;
	public const int NormalActivitiesProto = 39;
	public const int CardLevelupRequest = 40;
	public const int CardLevelupResponse = 41;
	public const int ConcernRequest = 60;
	public const int ConcernResponse = 61;
	public const int NoteRemoveRequest = 62;
}

public class NetSender
{
	/// <summary>
	/// Connect gives up and returns false when the connection is not made within 5000 ms.
	/// </summary>
	private const int ConnectTimeoutMs = 5000;
	/// <summary>
	/// Largest body ReadLoop accepts: 16 × 1024 × 1024 = 16,777,216 bytes. A header announcing
	/// more, or a negative length, ends the read loop.
	/// </summary>
	private const int MaxBodyLength = 16 * 1024 * 1024;
	private static NetSender ms_instance = null;

	private TcpClient m_Client = null;
	private NetworkStream m_Stream = null;
	/// <summary>
	/// Volatile because the reader thread writes it and other threads read it through IsConnected
	/// and Send.
	/// </summary>
	private volatile bool m_bConnected = false;
	/// <summary>
	/// m_WriteLock keeps whole frames from interleaving when several threads send at once;
	/// m_QueueLock guards m_Received between the reader thread and TryReceive.
	/// </summary>
	private readonly object m_WriteLock = new object();
	private readonly object m_QueueLock = new object();
	/// <summary>
	/// Received frames as (message id, body) pairs in arrival order.
	/// </summary>
	private Queue<KeyValuePair<int, byte[]>> m_Received = new Queue<KeyValuePair<int, byte[]>>();

	/// <summary>
	/// Created on first use, and every caller shares this one connection.
	/// </summary>
	public static NetSender Instance
	{
		get
		{
			if(ms_instance == null)
				ms_instance = new NetSender();
			return ms_instance;
		}
	}

	public bool IsConnected
	{
		get { return m_bConnected; }
	}

	/// <summary>
	/// Returns true once connected and the reader thread is running. Returns false on timeout or on
	/// any exception; the new client is then closed, and nothing has changed beyond the Close call
	/// at the start.
	/// </summary>
	public bool Connect(string ip, int port)
	{
		// Closing first drops any earlier connection, so its reader's blocking read fails and that
		// thread ends.
		Close();
		TcpClient client = new TcpClient();
		try
		{
			// ConnectAsync is waited on for at most ConnectTimeoutMs; a late success is discarded
			// by closing the client.
			if(!client.ConnectAsync(ip, port).Wait(ConnectTimeoutMs))
			{
				client.Close();
				return false;
			}
		}
		catch(Exception)
		{
			client.Close();
			return false;
		}
		lock(m_QueueLock)
		{
			// Drops frames still queued from an earlier connection.
			m_Received.Clear();
		}
		m_Client = client;
		m_Stream = client.GetStream();
		m_bConnected = true;
		// The reader receives the stream itself rather than reading m_Stream. After a reconnect,
		// each thread can therefore tell whether it still owns the current connection.
		Thread reader = new Thread(ReadLoop);
		reader.IsBackground = true;
		reader.Start(m_Stream);
		return true;
	}

	/// <summary>
	/// Marks the connection down before closing so Send stops writing. With nothing open, it only
	/// clears the flag.
	/// </summary>
	public void Close()
	{
		m_bConnected = false;
		if(m_Client != null)
		{
			m_Client.Close();
			m_Client = null;
			m_Stream = null;
		}
	}

	/// <summary>
	/// Removes the oldest received frame, or returns false with id 0 and a null body when the queue
	/// is empty. Frames stay queued after the connection drops, so they can still be read.
	/// </summary>
	public bool TryReceive(out int id, out byte[] body)
	{
		lock(m_QueueLock)
		{
			if(m_Received.Count > 0)
			{
				KeyValuePair<int, byte[]> frame = m_Received.Dequeue();
				id = frame.Key;
				body = frame.Value;
				return true;
			}
		}
		id = 0;
		body = null;
		return false;
	}

	/// <summary>
	/// Each frame is an 8-byte header (the big-endian body length, then the big-endian message id),
	/// followed by the body. For example, header bytes 00 00 00 0A 00 00 00 0D announce a 10-byte
	/// body of message 13. The loop ends on a bad length or when a read throws.
	/// </summary>
	private void ReadLoop(object state)
	{
		NetworkStream stream = (NetworkStream)state;
		byte[] header = new byte[8];
		try
		{
			while(true)
			{
				stream.ReadExactly(header, 0, 8);
				int length = BinaryPrimitives.ReadInt32BigEndian(header);
				int id = BinaryPrimitives.ReadInt32BigEndian(new ReadOnlySpan<byte>(header, 4, 4));
				if(length < 0 || length > MaxBodyLength)
					break;
				byte[] body = new byte[length];
				// ReadExactly blocks until the whole body has arrived, so a frame split across
				// several TCP packets still comes out whole.
				stream.ReadExactly(body, 0, length);
				lock(m_QueueLock)
				{
					m_Received.Enqueue(new KeyValuePair<int, byte[]>(id, body));
				}
			}
		}
		catch(Exception)
		{
		}
		// Only the reader of the current stream clears the flag; a thread left over from a
		// replaced connection must not mark the new one down.
		if(stream == m_Stream)
			m_bConnected = false;
	}

	/// <summary>
	/// Silently drops the message when there is no live connection. Eight zero bytes are written
	/// first as room for the header, and the message is serialized after them by its runtime type.
	/// The header is then filled in: a 20-byte frame gets length 12 and the given id.
	/// </summary>
	private void Send(int id, object message)
	{
		// Copied into a local so that a concurrent Close, which nulls m_Stream, cannot change the
		// stream mid-send.
		NetworkStream stream = m_Stream;
		if(stream == null || !m_bConnected)
			return;
		MemoryStream ms = new MemoryStream();
		ms.Write(new byte[8], 0, 8);
		Serializer.NonGeneric.Serialize(ms, message);
		byte[] frame = ms.ToArray();
		BinaryPrimitives.WriteInt32BigEndian(new Span<byte>(frame, 0, 4), frame.Length - 8);
		BinaryPrimitives.WriteInt32BigEndian(new Span<byte>(frame, 4, 4), id);
		try
		{
			lock(m_WriteLock)
			{
				stream.Write(frame, 0, frame.Length);
			}
		}
		catch(Exception)
		{
			// As in ReadLoop, a failure on a stream that has since been replaced leaves the flag
			// alone.
			if(stream == m_Stream)
				m_bConnected = false;
		}
	}

	/// <summary>
	/// Each Send… method fills one request from its arguments and sends it under the matching
	/// MessageId. Any reply arrives later through TryReceive.
	/// </summary>
	public void SendCheckSessionID(string sessionID)
	{
		CheckSessionIDRequest req = new CheckSessionIDRequest();
		req.sessionId = sessionID;
		Send(MessageId.CheckSessionIDRequest, req);
	}

	public void SendMailGetInfo(long mailID)
	{
		MailGetInfoRequest req = new MailGetInfoRequest();
		req.mailId = mailID;
		Send(MessageId.MailGetInfoRequest, req);
	}

	public void SendMailGetReward(long mailID)
	{
		MailGetRewardRequest req = new MailGetRewardRequest();
		req.mailId = mailID;
		Send(MessageId.MailGetRewardRequest, req);
	}

	public void SendMailRemove(long mailID)
	{
		MailRemoveRequest req = new MailRemoveRequest();
		req.mailId = mailID;
		Send(MessageId.MailRemoveRequest, req);
	}

	public void SendAccumulateLoginReward()
	{
		Send(MessageId.AccumulateLoginRewardRequest, new AccumulateLoginRewardRequest());
	}

	public void SendStageContinueCmd()
	{
		Send(MessageId.StageContinueRequest, new StageContinueRequest());
	}

	/// <summary>
	/// index defaults to 0; BattleUI passes an activity row index here for activity stages.
	/// </summary>
	public void SendStageStartCmd(int stageID, int stageType, long helperID, int index = 0)
	{
		StageStartRequest req = new StageStartRequest();
		req.stageId = stageID;
		req.stageType = stageType;
		req.helperId = helperID;
		req.index = index;
		Send(MessageId.StageStartRequest, req);
	}

	public void SendHegemonyBattleCmd(int targetID, int origin)
	{
		HegemonyBattleRequest req = new HegemonyBattleRequest();
		req.targetId = targetID;
		req.origin = origin;
		Send(MessageId.HegemonyBattleRequest, req);
	}

	public void SendBeachHeadTargetsCmd()
	{
		Send(MessageId.BeachHeadTargetsRequest, new BeachHeadTargetsRequest());
	}

	public void SendBeachHeadStationCmd(int type, List<BeachHeadBuildCardProto> cards)
	{
		BeachHeadStationRequest req = new BeachHeadStationRequest();
		req.type = type;
		req.cards.AddRange(cards);
		Send(MessageId.BeachHeadStationRequest, req);
	}

	public void SendBeachHeadOccupyCmd()
	{
		Send(MessageId.BeachHeadOccupyRequest, new BeachHeadOccupyRequest());
	}

	public void SendBaseResistanceCmd()
	{
		Send(MessageId.BaseResistanceBattleRequest, new BaseResistanceBattleRequest());
	}

	public void SendStartPveBattleCmd(bool bIgnore)
	{
		StartPveBattleRequest req = new StartPveBattleRequest();
		req.ignore = bIgnore;
		Send(MessageId.StartPveBattleRequest, req);
	}

	/// <summary>
	/// Every slot entry is copied into the request's map; leader, friend and flag travel as given.
	/// </summary>
	public void SendSandboxChangeCmd(Dictionary<int, long> slots, int leader, int friend, bool flag)
	{
		SandboxChangeRequest req = new SandboxChangeRequest();
		foreach(KeyValuePair<int, long> slot in slots)
			req.slots.Add(slot.Key, slot.Value);
		req.leader = leader;
		req.friend = friend;
		req.flag = flag;
		Send(MessageId.SandboxChangeRequest, req);
	}

	public void SendSellCardCmd(List<int> cards)
	{
		SellCardRequest req = new SellCardRequest();
		req.cards.AddRange(cards);
		Send(MessageId.SellCardRequest, req);
	}

	public void SendCardTransformCmd(int instID, List<int> materials)
	{
		CardTransformRequest req = new CardTransformRequest();
		req.instId = instID;
		req.materials.AddRange(materials);
		Send(MessageId.CardTransformRequest, req);
	}

	public void SendCardLevelupCmd(int instID, List<int> materials)
	{
		CardLevelupRequest req = new CardLevelupRequest();
		req.instId = instID;
		req.materials.AddRange(materials);
		Send(MessageId.CardLevelupRequest, req);
	}

	public void SendNormalActGetItemCmd(int stageID, bool flag)
	{
		NormalActGetItemRequest req = new NormalActGetItemRequest();
		req.stageId = stageID;
		req.flag = flag;
		Send(MessageId.NormalActGetItemRequest, req);
	}

	public void SendItemComposeCmd(int itemID)
	{
		ItemComposeRequest req = new ItemComposeRequest();
		req.itemId = itemID;
		Send(MessageId.ItemComposeRequest, req);
	}

	public void SendDrawCardCmd(int cardBagID, int drawType)
	{
		DrawCardRequest req = new DrawCardRequest();
		req.cardBagId = cardBagID;
		req.drawType = drawType;
		Send(MessageId.DrawCardRequest, req);
	}

	public void SendGuideNext(int step)
	{
		GuideNextRequest req = new GuideNextRequest();
		req.step = step;
		Send(MessageId.GuideNextRequest, req);
	}

	public void SendCardDrawActivityListCmd()
	{
		Send(MessageId.CardDrawActivityListRequest, new CardDrawActivityListRequest());
	}

	public void SendNormalActivityListCmd()
	{
		Send(MessageId.NormalActivityListRequest, new NormalActivityListRequest());
	}

	public void SendConcernCmd(long id)
	{
		ConcernRequest req = new ConcernRequest();
		req.id = id;
		Send(MessageId.ConcernRequest, req);
	}

	public void SendNoteRemoveCmd(int id)
	{
		NoteRemoveRequest req = new NoteRemoveRequest();
		req.id = id;
		Send(MessageId.NoteRemoveRequest, req);
	}
}
