using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Snippets
{
	/// <summary>
	/// A room of players on the same local network: UDP multicast to one group on the room's port.
	/// Every member, this one included, gets every message (the sender's own ones come back through
	/// multicast loopback and the game counts itself as a player with them).
	/// </summary>
	public class MulticastRoom
	{
		public static readonly IPAddress groupAddress = IPAddress.Parse("239.255.80.51");

		int port;
		IPAddress localInterface;
		Socket socket;
		Queue<byte[]> messages = new Queue<byte[]>();
		byte[] buffer = new byte[65536];

		/// <summary>
		/// localInterface is the address of the interface to use; null uses the system's default.
		/// </summary>
		public MulticastRoom(int port, IPAddress localInterface)
		{
			this.port = port;
			this.localInterface = localInterface;
		}

		public void joinRoom()
		{
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// Several rooms may listen on one port: other players on this machine, or an earlier
			// room of this game that was dropped without being closed.
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			socket.Bind(new IPEndPoint(IPAddress.Any, port));
			socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(groupAddress, localInterface ?? IPAddress.Any));
			if (localInterface != null)
				socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, localInterface.GetAddressBytes());
			socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, true);
			socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);
			socket.Blocking = false;
		}

		/// <summary>
		/// Sends the writer's whole stream to the room. A message that cannot be sent is dropped.
		/// </summary>
		public void sendUnreliableMessage(KMLWriter kml)
		{
			byte[] data = (kml.getStream() as MemoryStream).ToArray();
			try
			{
				socket.SendTo(data, new IPEndPoint(groupAddress, port));
			}
			catch (SocketException)
			{
			}
		}

		/// <summary>
		/// Queues the datagrams that have arrived, without waiting for more.
		/// </summary>
		public void update(float seconds)
		{
			while (socket.Available > 0)
			{
				int n = socket.Receive(buffer);
				messages.Enqueue(buffer[..n]);
			}
		}

		/// <summary>
		/// The oldest queued message, or null when there is none.
		/// </summary>
		public byte[] readMessageFromRoom()
		{
			return messages.Count > 0 ? messages.Dequeue() : null;
		}
	}

	public class MultiplayerRoom_Generic : MulticastRoom
	{
		int onlineId;

		public MultiplayerRoom_Generic(int port, int onlineId, IPAddress localInterface) : base(port, localInterface)
		{
			this.onlineId = onlineId;
		}
	}
}
