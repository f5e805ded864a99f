/*
 * Connects to a TCP server, downloads a zip of OBJ meshes, builds scene objects from them, then
 * keeps them in step with frames the server streams while sending back the user's pick ray and
 * tracked poses. A static phase value drives the flow: the dialog sets a short delay, Update then
 * runs the blocking handshake and download in vup_nconnect, starts the loadsprites3d coroutine,
 * and moves to the streaming phase once loading ends. ReceiveCallback runs on a socket thread and
 * assembles each message into R. It then raises pleaseprocessread and waits until Update has run
 * processread on the main thread and cleared the flag. In the streaming phase every Update also
 * builds a packet with preparetosend and sends it with tcpsend.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class Vup : MonoBehaviour
{
	/// <summary>
	/// Server units are divided by this to get Unity units in processread, and Unity positions are
	/// multiplied by it before sending; a received X of 25 becomes a local X of 2.5.
	/// </summary>
	private static float GSCALE = 10;

	private IntPtr vup_hwnd;

	public Text debugmess;
	/// <summary>
	/// -2 is the 500 ms pause that TaskOnClick sets before Update moves to 0. The socket thread
	/// reads this value too: it only parses framed messages at 4.
	/// </summary>
	private static int phase = -1; // -1=waiting for name and ip 0=none... 1=connecting 2=downloading 3=starting 4>=ready
	/// <summary>
	/// Object numbers (vupobj.num) sent to the server each frame, with -1 meaning none;
	/// preparetosend resets picked to -1 every time.
	/// </summary>
	private int mouseover = -1;
	private int clicked = -1;
	private int picked = -1;

	/// <summary>
	/// Ray segment around the last hit, in master's local space times GSCALE, sent in every packet.
	/// </summary>
	private Vector3 RayP0;
	private Vector3 RayP1;
	/// <summary>
	/// Tick count taken when Connect is pressed; it times the -2 delay.
	/// </summary>
	private int phase2to1;
	/// <summary>
	/// Progress percentage written by the download loop and by the loading coroutine, and read by
	/// Update for the progress bar.
	/// </summary>
	private static int prc = 0;
	/// <summary>
	/// Error text drawn by OnGUI; the loader appends exception messages to it.
	/// </summary>
	private string txt = "";

	public static string tracked = "";

	private Socket clientSocket = null; //Our client socket

	private byte[] buffer;
	/// <summary>
	/// Outgoing packet, filled by preparetosend and sent by tcpsend; a packet takes 324 bytes.
	/// </summary>
	private byte[] sbuffer;

	/// <summary>
	/// Scratch pixels reused across texture updates and reallocated only when the pixel count
	/// changes.
	/// </summary>
	private Color32[] surfacebytes = null;
	private uint lsurfacebytes = 0;

	/// <summary>
	/// Pose buffers sized in Start. Update fills only the first six entries of htcposh; the others
	/// go out as they are. preparetosend sends 10 of htcpos1's 16 values.
	/// </summary>
	private float[] pickedpos;
	private float[] htcposh;
	private float[] htcvelh;
	private short htcisvalidh;
	private float[] htcpos1;
	private float[] htcpos2;
	private float[] htcvel1;
	private float[] htcvel2;
	private ulong htcbutton1, htcbutton2;
	private float htctrigger1, htctrigger2;
	private short htcisvalid1, htcisvalid2;


	/// <summary>
	/// cols and alphas hold 128 material slots for the record being parsed. lastcols is flattened
	/// to NOBJ*128, so slot j of object n sits at n*128+j; a color is reapplied only when it
	/// differs from this stored value.
	/// </summary>
	private uint[] cols;
	private uint[] lastcols;
	private float[] alphas;

	/// <summary>
	/// Receive accumulation buffer. During the handshake replies are read from its start; in phase
	/// 4 it holds the header and partial payload of the message being assembled.
	/// </summary>
	private byte[] RB = new byte[1024 * 1024 * 16];
	/// <summary>
	/// Payload of the current message, sized from its header; processread parses it.
	/// </summary>
	private byte[] R;
	/// <summary>
	/// LRB counts the valid bytes in RB and is the value the handshake loops poll. rpos counts the
	/// bytes already copied into R.
	/// </summary>
	private uint LRB = 0, rpos = 0;
	/// <summary>
	/// Each BeginReceive writes here; ReceiveCallback copies the bytes onto the end of RB.
	/// </summary>
	private byte[] _recieveBuffer = new byte[8192 * 2048];
	/// <summary>
	/// The zip download requests blocks of at most this many bytes.
	/// </summary>
	private uint MAXBLOCKLEN = 1024 * 4; // MUST match with server MAXBLOCKLEN
	/// <summary>
	/// _rtcpphase is 0 while waiting for a 12-byte header and 1 while filling R. pleaseprocessread
	/// is the handoff flag between the socket thread and Update.
	/// </summary>
	private int _rtcpphase = 0, pleaseprocessread = 0;
	/// <summary>
	/// lastenum is the gap between consecutive frame numbers; nlastenum counts messages whose gap
	/// was not 1.
	/// </summary>
	private uint _rlen = 0, lastfnum = 0, lastenum = 0, nlastenum = 0;
	/// <summary>
	/// rstart is the tick at which the current message began and is used for its 5-second expiry.
	/// </summary>
	private int nreads = 0, GGG = 0, LL = 0, _trlen = 0, rstart = 0;



	/// <summary>
	/// Last vupobj inspected by the scene search in loadsprites3d.
	/// </summary>
	private vupobj vo = null;
	/// <summary>
	/// Root "vup" object. Top-level objects hang under it, and hit points are converted into its
	/// local space.
	/// </summary>
	private GameObject master = null;
	private GameObject vupatstart = null;
	private uint tcprlen = 0;
	/// <summary>
	/// Counts frame blocks; the count is shown in debugmess.
	/// </summary>
	private int nframes = 0, _nobjs;
	private short[] selectables;
	private short[] pickables;
	private short[] visibles;
	/// <summary>
	/// G holds each mesh object (".b"), and PG holds its wrapper parent (".a"). Records set PG's
	/// rotation and position and G's local offset. _childof is the current parent index;
	/// _orichildof is the parent index from the OBJ file.
	/// </summary>
	private GameObject[] G;
	private MeshRenderer[] RG;
	private GameObject[] PG;
	private MeshCollider[] BC;
	private Texture2D[] _t2ds;
	private int[] _dyntex;
	private int[] _childof;
	private int[] _orichildof;
	/// <summary>
	/// Shader property id for _Color, set in Start.
	/// </summary>
	private int colorid;
	private GameObject imagetarget = null;
	private int ncall = 0;
	/// <summary>
	/// Overwritten from the config file in Start and from the input field on Connect.
	/// </summary>
	private string ipaddress = "192.168.1.10";
	/// <summary>
	/// Folder the zip was extracted into; loadsprites3d reads "{prpdir}/{index}.obj".
	/// </summary>
	private string prpdir = string.Empty;
	/// <summary>
	/// AR scale chosen on the slider and stored in the config file.
	/// </summary>
	private float arscale = 1.0f;
	int NOBJ;

	Vector3 P0;
	Vector3 P1;

	/// <summary>
	/// Pushes arscale into the linktoimagetarget component on the object named "vup" that was found
	/// at start; does nothing if either is missing. It is called after loading and does not run on
	/// later slider changes.
	/// </summary>
	private void updatearscale()
	{
		if (vupatstart)
		{
			linktoimagetarget lu = vupatstart.GetComponent<linktoimagetarget>();
			if (lu)
			{
				lu.ARSCALE = arscale;
			}
		}
	}

	/// <summary>
	/// Maps slider positions 0..6 to 0.1, 0.2, 0.5, 1, 2, 5 and 10; position 2, for example, gives
	/// 0.5. Ignored once the dialog phase (-1) has passed.
	/// </summary>
	public void TaskOnSlider(string val)
	{
		if (phase != -1)
		{
			return;
		}

		Slider arscaleslider = GameObject.Find("dlg/Slider").GetComponent<Slider>();
		if (arscaleslider)
		{
			// A value outside 0..6 leaves arscale unchanged.
			switch ((int)arscaleslider.value)
			{
				case 0: arscale = 0.1f; break;
				case 1: arscale = 0.2f; break;
				case 2: arscale = 0.5f; break;
				case 3: arscale = 1.0f; break;
				case 4: arscale = 2.0f; break;
				case 5: arscale = 5.0f; break;
				case 6: arscale = 10.0f; break;
			}

		}
		// The label shows the resulting scale, even when it is unchanged.
		Text textarscale = GameObject.Find("dlg/textarscale").GetComponent<Text>();
		textarscale.text = arscale.ToString();
	}


	/// <summary>
	/// Takes the address from the first InputField found and writes the config as a 4-byte float
	/// scale, a 4-byte int length, then the address bytes; Start reads the same layout. Write
	/// errors are swallowed, and connecting goes ahead either way.
	/// </summary>
	public void TaskOnClick(string val)
	{
		if (phase != -1)
		{
			return;
		}
		InputField ipinp = FindObjectOfType<InputField>();
		ipaddress = ipinp.text;
		try
		{
			FileStream writeStream = File.Create(Application.persistentDataPath + "/vup2.cnf");
			byte[] writeBuffer = BitConverter.GetBytes(arscale);
			writeStream.Write(writeBuffer, 0, 4);
			byte[] writeBuffer2 = BitConverter.GetBytes(ipaddress.Length);
			writeStream.Write(writeBuffer2, 0, 4);
			if (ipaddress.Length > 0)
			{
				byte[] writeBuffer3 = System.Text.Encoding.ASCII.GetBytes(ipaddress);
				// Writes Length bytes, which matches the encoded size because ASCII gives one byte
				// per char.
				writeStream.Write(writeBuffer3, 0, ipaddress.Length);
			}
			writeStream.Flush();
			writeStream.Close();
		}
		catch (Exception)
		{
		}

		GameObject dlg = GameObject.Find("dlg");
		if (dlg != null)
		{
			dlg.SetActive(false);
		}
		// Update turns -2 into 0 after 500 ms, and phase 0 starts vup_nconnect in that same
		// Update.
		phase2to1 = System.Environment.TickCount;
		phase = -2; // delay
	}

	public void TaskOnChange(string val)
	{
	}

	/// <summary>
	/// Runs on a socket thread. It appends new bytes to RB; before phase 4 it does nothing else, so
	/// vup_nconnect can poll LRB. In phase 4 it splits the stream into messages: a 12-byte header
	/// (magic, frame number, payload length) followed by the payload. It then hands each complete
	/// message to Update and re-arms the receive at the end, even after an exception.
	/// </summary>
	void ReceiveCallback(IAsyncResult AR)
	{
		try
		{
			int nn = clientSocket.EndReceive(AR);
			// Returning here skips the BeginReceive below, so no further data is received.
			if (nn == 0) return; // the server closed the connection
			if (nn > 0)
			{
				while (pleaseprocessread != 0) System.Threading.Thread.Sleep(1); // Update has not taken the last message yet
				// Bytes are appended after those already buffered, so a message split across
				// receives is joined.
				if (pleaseprocessread == 0)
				{
					uint offset = 0;
					Buffer.BlockCopy(_recieveBuffer, 0, RB, (int)LRB, nn);
					LRB += (uint)nn;
					// The loop lets several messages that arrive in one receive be taken one after
					// another.
					while (phase == 4)
					{
						// Example: a header whose length field is 1000 allocates a 1000-byte R,
						// sets offset to 12 to skip the header, and removes those 12 bytes from
						// LRB.
						if (_rtcpphase == 0 && LRB >= 12)
						{
							uint magic = BitConverter.ToUInt32(RB, 0);
							uint fnum = BitConverter.ToUInt32(RB, 4);
							lastenum = fnum - lastfnum; lastfnum = fnum;
							if (magic == 0xAF125541)
							{
								_rlen = BitConverter.ToUInt32(RB, 8);
								R = new byte[_rlen];
								_rtcpphase = 1; offset = 12; LRB -= 12; rpos = 0; rstart = System.Environment.TickCount;
							}
							else
							{
								// A wrong magic drops everything buffered, so framing resumes only
								// when a later receive starts with a header.
								LRB = 0;
							}
						}
						if (_rtcpphase == 1)
						{
							// Drops the partial message and the buffered bytes when they would
							// reach the end of RB.
							if (LRB + offset >= RB.Length)
							{
								_rtcpphase = 0; LRB = 0;
							}
							if (LRB > 0)
							{
								// Copies no more than R still needs and moves the rest to the
								// front of RB. Example: _rlen 1000, rpos 900, LRB 300 gives avail
								// 100 and rest 200; 100 bytes complete R and 200 move to RB[0].
								uint avail = _rlen - rpos, rest = 0;
								if (LRB > avail) { rest = LRB - avail; LRB = avail; }
								try
								{
									Array.Copy(RB, offset, R, rpos, LRB);
								}
								catch (Exception)
								{
								}
								rpos += LRB;
								Buffer.BlockCopy(RB, (int)(offset + LRB), RB, 0, (int)rest); // the start of the next message
								LRB = rest;
							}
							// The message is complete: counters update, Update is signalled, and
							// parsing goes back to looking for a header.
							if (rpos >= _rlen)
							{
								if (pleaseprocessread == 0)
								{
									nreads++;
									_trlen += (int)_rlen;
									if (lastenum != 1)
									{
										nlastenum++;
									}
									pleaseprocessread = 1;
								}

								_rtcpphase = 0;

							}
							else
							{
								// A partial message older than 5 seconds is dropped along with the
								// buffered bytes.
								if (System.Environment.TickCount - rstart > 5000) // 5 sec expire
								{
									_rtcpphase = 0; LRB = 0;
								}
							}
						}
						if (_rtcpphase == 1 || LRB < 12) break; // the rest is still to come
						while (pleaseprocessread != 0) System.Threading.Thread.Sleep(1); // the next message is here: wait until Update has taken this one
					}
				}
			}
			// Re-arms the receive so the next chunk comes back into this callback.
			if (clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null) == null)
			{
				Debug.Log("error in beginreceive");
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
			if (clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null) == null)
			{
				Debug.Log("error in beginreceive");
			}
		}
	}

	/// <summary>
	/// Runs on the main thread from Update and blocks until the handshake and download finish. Each
	/// wait polls LRB, which ReceiveCallback fills, with a 1-second timeout; each failure returns
	/// its own negative code, and success returns 0. A failed Connect leaves phase at 0, so Update
	/// tries again next frame; a later failure leaves phase at 1, so no retry happens.
	/// </summary>
	int vup_nconnect(ref int nsp, ref string prpdir)
	{
		phase = 0; LRB = 0;
		try
		{
			clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			clientSocket.Connect(ipaddress, 6000);
		}
		catch (SocketException e)
		{
			Debug.Log(e.Message);
			clientSocket.Close();
			return -1;
		}
		phase = 1;
		clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
		int zt = System.Environment.TickCount;
		// Waits for any first bytes from the server; their content is discarded when LRB is reset.
		while (LRB == 0)
		{
			if (System.Environment.TickCount - zt > 1000)
			{
				Debug.Log("timeout 1");
				return (-12);
			}
			if (!clientSocket.Connected) { Debug.Log("unconnected 1"); return (-2); }
		}
		// LRB is cleared before each request so the reply lands at RB[0].
		LRB = 0;
		byte[] sb = { 170, 120 };
		clientSocket.Send(sb);
		zt = System.Environment.TickCount;
		while (LRB < 4)
		{
			if (System.Environment.TickCount - zt > 1000)
			{
				Debug.Log("timeout 2");
				return (-13);
			}
			if (!clientSocket.Connected) { Debug.Log("unconnected 2"); return (-3); }
		}
		// The first 4 reply bytes become the object count, returned through nsp into NOBJ.
		nsp = BitConverter.ToInt32(RB, 0);
		LRB = 0;

		// Asks for the zip length; a reply of 0xffffffff means no file is available.
		byte[] b = { 0x56, 0xAA, 3 };
		clientSocket.Send(b);
		zt = System.Environment.TickCount;
		while (LRB < 4)
		{
			if (System.Environment.TickCount - zt > 1000)
			{
				Debug.Log("timeout 3");
				return (-14);
			}
			if (!clientSocket.Connected) { Debug.Log("unconnected 3"); return (-4); }
		}
		uint len = BitConverter.ToUInt32(RB, 0);
		if (len == 0xffffffff)
		{
			Debug.Log("no zip file available");
			return (-4);
		}

		try
		{
			string dpath = Application.temporaryCachePath + "/vup.zip";
			File.Delete(dpath);
			using (FileStream writeStream = File.Create(dpath))
			{
				uint done = 0;
				// Each request is 11 bytes: two header bytes, tag 4, the offset, then the length.
				// For len 10000 the blocks are 4096, 4096 and 1808 at offsets 0, 4096 and 8192.
				while (done < len)
				{
					byte[] sbb;
					uint blocklen = Math.Min(MAXBLOCKLEN, len - done);
					sbb = new byte[11];
					sbb[0] = 0x56; sbb[1] = 0xAA; // header
					sbb[2] = 4; // tag	
					byte[] ifx = BitConverter.GetBytes(done);
					ifx.CopyTo(sbb, 3);
					ifx = BitConverter.GetBytes(blocklen);
					ifx.CopyTo(sbb, 7);
					LRB = 0;
					clientSocket.Send(sbb);
					zt = System.Environment.TickCount;
					while (LRB < 1)
					{
						if (System.Environment.TickCount - zt > 1000)
						{
							Debug.Log("timeout 4");
							return (-17);
						}
						if (!clientSocket.Connected) { Debug.Log("unconnected 4"); return (-7); }
					}
					// A first reply byte of 0 means success, and the block's bytes follow it
					// starting at RB[1].
					if (RB[0] == 0)
					{
						zt = System.Environment.TickCount;
						while (LRB < blocklen + 1)
						{
							int elapsed = System.Environment.TickCount - zt;
							if (elapsed > 1000)
							{
								Debug.Log("timeout 8");
								return (-18);
							}
							if (!clientSocket.Connected)
							{
								Debug.Log("unconnected 8");
								return (-8);
							}
						}
						writeStream.Write(RB, 1, (int)blocklen);
					}
					else
					{Debug.Log("error returned from vup while getting zip file"); return (-9); }
					done += blocklen;
					// Example: after 4096 of 10000 bytes, prc is 40.
					prc = (int)(done * 100) / (int)len;
				}

				writeStream.Close();
			}
			// Success is a return value of 1 here; the files are extracted next to the zip in the
			// temporary cache.
			int ok = lzip.decompress_File(dpath, Application.temporaryCachePath, null, null, null, null);
			if (ok != 1)
			{
				Debug.Log("error returned from vup while unziping file"); return (-10);
			}
			prpdir = Application.temporaryCachePath;
		}
		catch (Exception)
		{
			Debug.Log("error while geting/writing zip file");
			return (-5);
		}
		return (0);
	}
	/// <summary>
	/// Coroutine that allocates the per-object arrays for NOBJ entries. For each index it reuses a
	/// scene object whose vupobj has that num and aorb 1, or else loads "{index}.obj" with
	/// OBJLoader. It yields once per object so frames keep rendering. Afterwards it activates every
	/// object, clears LRB and sets phase 3, which Update turns into 4.
	/// </summary>
	IEnumerator loadsprites3d(object[] parms)
	{
		int NOBJ = (int)parms[0];
		string prpdir = (string)parms[1];
		selectables = new short[NOBJ];
		pickables = new short[NOBJ];
		visibles = new short[NOBJ];
		PG = new GameObject[NOBJ];
		BC = new MeshCollider[NOBJ];
		RG = new MeshRenderer[NOBJ];
		G = new GameObject[NOBJ];
		_t2ds = new Texture2D[NOBJ];
		_dyntex = new int[NOBJ];
		_childof = new int[NOBJ];
		_orichildof = new int[NOBJ];
		// The scene snapshot is taken once, so objects created by this loop are not searched.
		GameObject[] allObjects = FindObjectsOfType<GameObject>();

		master = GameObject.Find("vup");
		if (master == null)
		{
			master = new GameObject("vup");
		}

		int CO;
		for (CO = 0; CO < NOBJ; CO++)
		{
			prc = (int)((float)CO * 100 / NOBJ);
			string id = "(vup#";
			id += CO.ToString() + ")";
			{
				int i;
				for (i = 0; i < allObjects.Length; i++)
				{
					GameObject obj = allObjects[i];
					// vo keeps the last component inspected, so after the break it is the matching
					// one.
					vo = obj.GetComponent<vupobj>();
					if (vo != null && vo.num == CO && vo.aorb == 1)
					{
						break;
					}
				}
				if (i < allObjects.Length)
				{
					_dyntex[CO] = vo.dyntex;
					G[CO] = allObjects[i];
					if (G[CO] != null)
					{
						RG[CO] = G[CO].GetComponentInChildren<MeshRenderer>();
						// A reused object's existing parent serves as its wrapper.
						PG[CO] = G[CO].transform.parent.gameObject;
					}
				}

				if (G[CO] == null)
				{
					// not existing in scene than load from storage
					string texp = "?";
					string fname = String.Format("{0}/{1}.obj", prpdir, CO);
					try
					{
						int switchcollider = 0;
						int dyntex = -1;
						int parentid = -1;
						int visi = 0;
						int xparent = 0;
						_dyntex[CO] = -1;
						string objname = string.Empty;
						// OBJLoader returns the parent index, name, dynamic-texture id and
						// collider switch through the ref arguments.
						G[CO] = OBJLoader.LoadOBJFile(fname, ref parentid, ref objname, ref dyntex, ref xparent, ref visi, ref switchcollider);
						G[CO].AddComponent<vupobj>();
						G[CO].GetComponent<vupobj>().num = CO;
						RG[CO] = G[CO].GetComponentInChildren<MeshRenderer>();

						GameObject child = G[CO].transform.GetChild(0).gameObject;
						if (child)
						{
							MeshFilter mm = child.GetComponent<MeshFilter>();
							if (mm)
							{
								Mesh m = mm.mesh;
								// A collider is added to child 0 only when switchcollider is 0, so
								// only those objects can be hit by the raycasts in Update.
								if (m && switchcollider == 0)
								{
									BC[CO] = child.AddComponent<MeshCollider>();
									BC[CO].sharedMesh = m;
								}
							}
						}
						// Names follow "(vup#N)name.b" for the mesh object and "(vup#N)name.a" for
						// its wrapper. The mesh stays inactive until every object is loaded.
						objname = id + objname;
						G[CO].name = objname + ".b";
						G[CO].SetActive(false);

						PG[CO] = new GameObject(objname + ".a");
						G[CO].transform.SetParent(PG[CO].transform);
						// The parent is looked up in G, which fills in index order, so it resolves
						// only if its index is lower. Otherwise the exception lands in the catch
						// below and the object is left unfinished.
						if (parentid >= 0)
						{
							PG[CO].transform.SetParent(G[parentid].transform);
						}
						else
						{
							PG[CO].transform.SetParent(master.transform);
							// Top-level wrappers are reset to unit scale under master.
							PG[CO].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
						_dyntex[CO] = dyntex;
						_childof[CO] = parentid;
						_orichildof[CO] = parentid;
					}
					catch (Exception ex)
					{
						txt = ex.Message + txt + texp;
						Debug.LogException(ex, this);
						txt = txt + ex.ToString();
					}
				}
				yield return null;
			}
		}


		for (CO = 0; CO < NOBJ; CO++)
		{
			if (G[CO]) G[CO].SetActive(true);
		}
		_nobjs = NOBJ;
		// Clearing LRB drops bytes left from the handshake before framed parsing starts.
		LRB = 0; phase = 3;
		updatearscale();
	}
	void vup_unconnect()
	{
	}
	/// <summary>
	/// Fills sbuffer with: two header bytes, a 4-byte size patched in at the end, clicked, picked
	/// and mouseover, six ray floats, three pose groups, and three picked-position floats. The size
	/// adds up to 324 bytes. A group is position and velocity floats with a fixed trailer; the
	/// first two trailers are ulong 0, float 0 and short 1, and the last is short 1.
	/// </summary>
	int preparetosend()
	{
		int sind = 0;
		byte[] bs = { 170, 121, 255, 255, 255, 255 };
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes(clicked);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		picked = -1;
		bs = BitConverter.GetBytes(picked);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes(mouseover);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes(RayP0.x);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes(RayP0.y);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes(RayP0.z);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes(RayP1.x);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes(RayP1.y);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes(RayP1.z);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;

		for (int xx = 0; xx < 10; xx++)
		{
			bs = BitConverter.GetBytes(htcpos1[xx]);
			bs.CopyTo(sbuffer, sind); sind += bs.Length;
		}

		for (int xx = 0; xx < 6; xx++)
		{
			bs = BitConverter.GetBytes(htcvel1[xx]);
			bs.CopyTo(sbuffer, sind); sind += bs.Length;
		}

		bs = BitConverter.GetBytes((ulong)0);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes((float)(0));
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes((short)1);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;


		for (int xx = 0; xx < 16; xx++)
		{
			bs = BitConverter.GetBytes(htcpos2[xx]);
			bs.CopyTo(sbuffer, sind); sind += bs.Length;
		}

		for (int xx = 0; xx < 6; xx++)
		{
			bs = BitConverter.GetBytes(htcvel2[xx]);
			bs.CopyTo(sbuffer, sind); sind += bs.Length;
		}

		bs = BitConverter.GetBytes((ulong)0);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes((float)(0));
		bs.CopyTo(sbuffer, sind); sind += bs.Length;
		bs = BitConverter.GetBytes((short)1);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;


		for (int xx = 0; xx < 16; xx++)
		{
			bs = BitConverter.GetBytes(htcposh[xx]);
			bs.CopyTo(sbuffer, sind); sind += bs.Length;
		}

		for (int xx = 0; xx < 6; xx++)
		{
			bs = BitConverter.GetBytes(htcvelh[xx]);
			bs.CopyTo(sbuffer, sind); sind += bs.Length;
		}

		bs = BitConverter.GetBytes((short)1);
		bs.CopyTo(sbuffer, sind); sind += bs.Length;


		for (int xx = 0; xx < 3; xx++)
		{
			bs = BitConverter.GetBytes(pickedpos[xx]);
			bs.CopyTo(sbuffer, sind); sind += bs.Length;
		}

		// The size stored at offset 2 counts the whole packet, header included.
		bs = BitConverter.GetBytes(sind);
		bs.CopyTo(sbuffer, 2);
		return (sind);
	}
	/// <summary>
	/// Copies the first len bytes of sbuffer and sends them synchronously; errors are only logged.
	/// </summary>
	void tcpsend(int len)
	{
		tcprlen = 0;
		try
		{
			byte[] by2 = new byte[len];
			Buffer.BlockCopy(sbuffer, 0, by2, 0, len);
			clientSocket.Send(by2);
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}
	}
	/// <summary>
	/// Runs on the main thread and parses R as a run of blocks, each starting with two tag bytes.
	/// Texture blocks start with 172, followed by 85 for raw pixels or 86 for run-length pixels.
	/// Frame blocks start with 170 85. Parsing stops at the first unknown tag, and an out-of-range
	/// index abandons the rest of the message.
	/// </summary>
	void processread()
	{
		int ind = 0;
		int x = R.GetLength(0);
		while (ind < x)
		{
			if (R[ind + 0] != 172 && R[ind + 0] != 170) break;
			if (R[ind + 1] != 85 && R[ind + 1] != 86) break;

			if (R[ind + 0] == 172)
			{
				if (R[ind + 1] == 85 || R[ind + 1] == 86)
				{
					int packed = R[ind + 1] == 86 ? 1 : 0;
					ind += 2;
					int objindex = BitConverter.ToInt32(R, ind); ind += 4;
					uint version = BitConverter.ToUInt32(R, ind); ind += 4;
					if (objindex < 0 || objindex >= RG.Length || objindex >= _t2ds.Length)
					{
						return;
					}
					MeshRenderer M = RG[objindex];
					if (M)
					{
						// The material's current main texture sets the size. The first update
						// creates a same-size Texture2D and assigns it, so later updates write
						// into that texture.
						Texture2D t = (Texture2D)M.material.mainTexture;
						if (t)
						{
							int w = t.width;
							int h = t.height;
							if (_t2ds[objindex] == null)
							{
								_t2ds[objindex] = new Texture2D(w, h);
								if (_t2ds[objindex]) M.material.mainTexture = _t2ds[objindex];
							}
							if (_t2ds[objindex])
							{
								if (surfacebytes == null || lsurfacebytes != (w * h))
								{
									surfacebytes = new Color32[w * h];
									lsurfacebytes = (uint)(w * h);
								}

								if (surfacebytes != null)
								{
									// datalen is the byte length of the pixel data; ind skips past
									// it after either format.
									int datalen = BitConverter.ToInt32(R, ind); ind += 4; // in a script expects at tcp #index in dword
									if (datalen >= 0)
									{
										if (packed == 1)
										{
											// The run table starts tableoffset bytes after the
											// pixel data begins. It holds a ushort count followed
											// by the entries, and runpos is moved to the last
											// entry because runs are read from the end backward.
											uint tableoffset = BitConverter.ToUInt32(R, ind); ind += 4;
											int runpos = ind + (int)tableoffset;
											ushort nruns = BitConverter.ToUInt16(R, runpos); runpos += (nruns) * 2;
											ushort run;
											uint pixel = 0;
											int src = ind;
											for (run = 0; run < nruns; run++)
											{
												try
												{
													ushort runlen = BitConverter.ToUInt16(R, runpos); runpos -= 2;
													// With the high bit clear, one 4-byte pixel repeats
													// runlen times. With it set, the low 15 bits count
													// literal pixels; 0x8003 reads 12 bytes, while 5
													// reads 4 bytes and writes them 5 times.
													if ((runlen & 32768) == 0)
													{
														int opl;
														byte at = R[src++];
														byte bt = R[src++];
														byte ct = R[src++];
														byte dt = R[src++];
														for (opl = 0; opl < runlen; opl++)
														{
															// Source bytes arrive in b, g, r, a order.
															surfacebytes[pixel].r = ct;
															surfacebytes[pixel].g = bt;
															surfacebytes[pixel].b = at;
															surfacebytes[pixel].a = dt;
															pixel++;
														}
													}
													else
													{
														runlen = (ushort)(32767 & runlen);
														int popl;
														for (popl = 0; popl < runlen; popl++)
														{
															byte at = R[src++];
															byte bt = R[src++];
															byte ct = R[src++];
															byte dt = R[src++];
															surfacebytes[pixel].r = ct;
															surfacebytes[pixel].g = bt;
															surfacebytes[pixel].b = at;
															surfacebytes[pixel].a = dt;
															pixel++;
														}
													}
												}
												catch (Exception)
												{
												}
											}
											_t2ds[objindex].SetPixels32(surfacebytes);
											_t2ds[objindex].Apply();
											try
											{
												// Replies with a 10-byte message holding two tag
												// bytes, objindex and the version that was applied.
												byte[] bs = { 121, 187, 255, 255, 255, 255, 255, 255, 255, 255 };
												byte[] ip = BitConverter.GetBytes(objindex);
												ip.CopyTo(bs, 2);
												byte[] gp = BitConverter.GetBytes(version);
												gp.CopyTo(bs, 6);
												clientSocket.Send(bs);
											}
											catch (Exception e)
											{
												Debug.Log(e.Message);
											}
										}
										else
										{
											// The pixels are copied only when the length matches
											// w*h*4; otherwise the previous contents of
											// surfacebytes are applied and acknowledged.
											if (datalen == w * h * 4)
											{
												uint i;
												uint j = 0;
												uint k = (uint)ind;

												try
												{
													for (i = 0; i < datalen; i += 4)
													{
														surfacebytes[j].b = R[k++];
														surfacebytes[j].g = R[k++];
														surfacebytes[j].r = R[k++];
														surfacebytes[j].a = R[k++];
														j++;
													}
												}
												catch (Exception)
												{
												}
											}
											_t2ds[objindex].SetPixels32(surfacebytes);
											_t2ds[objindex].Apply();
											try
											{
												byte[] bs = { 121, 186, 255, 255, 255, 255, 255, 255, 255, 255 };
												byte[] ip = BitConverter.GetBytes(objindex);
												ip.CopyTo(bs, 2);
												byte[] gp = BitConverter.GetBytes(version);
												gp.CopyTo(bs, 6);
												clientSocket.Send(bs);
											}
											catch (Exception e)
											{
												Debug.Log(e.Message);
											}
										}

										ind += datalen;
									}
								}
							}
						}
					}   // end of texture
				}
			}
			if (ind < x && R[ind + 0] == 170)
			{
				if (R[ind + 1] == 85)
				{
					if (debugmess) debugmess.text = nframes.ToString();
					nframes++;
					ind += 4; // "@Y" tag size
					// After the 4-byte tag, SIZE is read 8 bytes into the block, and the records
					// begin SIZE bytes after the block start; SIZE 16 puts them 16 bytes in.
					int SIZE = BitConverter.ToInt32(R, ind + 4);
					uint FRAMEHEADER = BitConverter.ToUInt32(R, ind + 8);
					uint NUMOBJECTS = BitConverter.ToUInt32(R, ind + 12);
					ind += SIZE - 4;
					// Each record holds its byte length and then an object word. The high bit
					// selects a masked delta record, and ind advances by reclen however many
					// fields were read.
					for (uint CO = 0; CO < NUMOBJECTS; CO++)
					{
						int reclen = BitConverter.ToInt32(R, ind);
						int sind = ind + 4;

						uint objword = BitConverter.ToUInt32(R, sind);
						sind += 4;
						uint objindex = objword & 0x7FFFFFFF;
						if (objindex >= (uint)_childof.Length)
						{
							return;
						}
						bool nonpos = false, norot = false;
						float FX = 0, FY = 0, FZ = 0;
						float BHX = 0, BHY = 0, BHZ = 0, RX = 0, RY = 0, RZ = 0, SS = 0;
						short vvisble = 0, vvsel = 0, vvpic = 0, ostyl = 0;
						float ustle = 0, vstle = 0;
						int iparentid = -1;
						// A delta starts from the object's stored flags and last colors, and mask
						// bits override them. Bits 0-2 carry position, 3 rotation, 4 the parent, 5
						// the inner offset, 6-9 bitmapped slot values, 10-12 flags and 13 texture
						// offset. Position or offset parts that are not sent stay 0 and are
						// applied as 0.
						if (((objword & 0x80000000)) != 0)
						{
							iparentid = _childof[objindex];

							MeshRenderer M = RG[objindex];
							int vmm;
							int vmmm = M ? M.materials.Length : 0;
							if (vmmm > 128) vmmm = 128;
							for (vmm = 0; vmm < vmmm; vmm++)
							{
								cols[vmm] = lastcols[objindex * 128 + vmm];
							}
							vvisble = visibles[objindex];
							vvsel = selectables[objindex];
							vvpic = pickables[objindex];
							ushort mask = BitConverter.ToUInt16(R, sind);
							sind += 2;
							if (((mask & (1 << 0))) != 0)
							{
								nonpos = true;
								FX = -BitConverter.ToSingle(R, sind); sind += 4;
							}
							if (((mask & (1 << 1))) != 0)
							{
								nonpos = true;
								FY = BitConverter.ToSingle(R, sind); sind += 4;
							}
							if (((mask & (1 << 2))) != 0)
							{
								nonpos = true;
								FZ = BitConverter.ToSingle(R, sind); sind += 4;
							}

							if (((mask & (1 << 3))) != 0)
							{
								norot = true;
								BHX = (BitConverter.ToSingle(R, sind)); sind += 4;
								BHY = (BitConverter.ToSingle(R, sind)); sind += 4;
								BHZ = -BitConverter.ToSingle(R, sind); sind += 4; // because parent changes
								RX = -BitConverter.ToSingle(R, sind); sind += 4;
							}
							if (((mask & (1 << 4))) != 0)
							{
								iparentid = BitConverter.ToInt32(R, sind); sind += 4;
							}
							if (((mask & (1 << 5))) != 0)
							{
								norot = true;
								RY = -BitConverter.ToSingle(R, sind); sind += 4;
								RZ = BitConverter.ToSingle(R, sind); sind += 4;
								SS = BitConverter.ToSingle(R, sind); sind += 4;
							}
							// Bit n of byte n/8 marks slot n, and each marked slot carries 4
							// bytes. sind passes the whole 32-byte bitmap; these values are
							// skipped without being read.
							if (((mask & (1 << 6))) != 0)
							{
								int flags = sind;
								sind += 32;
								for (int vvm = 0; vvm < 128; vvm++)
								{
									if ((R[flags + (vvm / 8)] & (1 << (vvm & 7))) != 0)
									{
										sind += 4;
									}
								}
							}
							if (((mask & (1 << 7))) != 0)
							{
								int flags = sind;
								sind += 32;
								for (int vvm = 0; vvm < 128; vvm++)
								{
									if ((R[flags + vvm / 8] & (1 << (vvm & 7))) != 0)
									{
										sind += 4;
									}
								}
							}
							if (((mask & (1 << 8))) != 0)
							{
								int flags = sind;
								sind += 32;
								for (int vvm = 0; vvm < 128; vvm++)
								{
									if ((R[flags + vvm / 8] & (1 << (vvm & 7))) != 0)
									{
										alphas[vvm] = BitConverter.ToSingle(R, sind);
										sind += 4;
									}
								}
							}
							if (((mask & (1 << 9))) != 0)
							{
								int flags = sind;
								sind += 32;
								for (int vvmb = 0; vvmb < 128; vvmb++)
								{
									if ((R[flags + vvmb / 8] & (1 << (vvmb & 7))) != 0)
									{
										cols[vvmb] = BitConverter.ToUInt32(R, sind); sind += 4;
									}
								}
							}
							if (((mask & (1 << 10))) != 0)
							{
								vvisble = (short)BitConverter.ToUInt16(R, sind); sind += 2;
							}
							if (((mask & (1 << 11))) != 0)
							{
								vvsel = (short)BitConverter.ToUInt16(R, sind); sind += 2;
							}
							if (((mask & (1 << 12))) != 0)
							{
								vvpic = (short)BitConverter.ToUInt16(R, sind); sind += 2;
							}
							if (((mask & (1 << 13))) != 0)
							{
								ushort styl = BitConverter.ToUInt16(R, sind); ostyl = (short)styl; sind += 2;
								if (styl != 0)
								{
									ustle = BitConverter.ToSingle(R, sind); sind += 4;
									vstle = BitConverter.ToSingle(R, sind);
									sind += 4;
								}
							}
							ind += reclen;
						}
						else
						{
							// A full record: three position floats, 12 skipped bytes, four
							// rotation floats, three offset floats, the parent, three flag shorts,
							// 1024 skipped bytes, 128 alphas, 128 colors, then the style and the u
							// and v offsets.
							nonpos = true; norot = true;
							FX = -BitConverter.ToSingle(R, sind); sind += 4;
							FY = BitConverter.ToSingle(R, sind); sind += 4;
							FZ = BitConverter.ToSingle(R, sind); sind += 4;
							sind += 4;
							sind += 4;
							sind += 4;
							BHX = BitConverter.ToSingle(R, sind); sind += 4;
							BHY = BitConverter.ToSingle(R, sind); sind += 4;
							BHZ = -BitConverter.ToSingle(R, sind); sind += 4;
							RX = -BitConverter.ToSingle(R, sind); sind += 4;
							RY = -BitConverter.ToSingle(R, sind); sind += 4;
							RZ = BitConverter.ToSingle(R, sind); sind += 4;
							SS = BitConverter.ToSingle(R, sind); sind += 4;
							iparentid = BitConverter.ToInt32(R, sind); sind += 4;

							vvisble = BitConverter.ToInt16(R, sind); sind += 2;
							vvsel = BitConverter.ToInt16(R, sind); sind += 2;
							vvpic = BitConverter.ToInt16(R, sind); sind += 2;
							sind += 512;
							sind += 512;
							int abn = 0;
							for (; abn < 128; abn++)
							{
								alphas[abn] = BitConverter.ToSingle(R, sind);
								sind += 4;
							}
							for (abn = 0; abn < 128; abn++)
							{
								cols[abn] = BitConverter.ToUInt32(R, sind); sind += 4;
							}
							ostyl = BitConverter.ToInt16(R, sind); sind += 2;
							ustle = BitConverter.ToSingle(R, sind); sind += 4;
							vstle = BitConverter.ToSingle(R, sind); sind += 4;
							ind += reclen;
						}
						// A parent index outside -1..NOBJ-1 abandons the rest of the message.
						if (iparentid < -1 || iparentid >= _childof.Length)
						{
							return;
						}
						if (G != null)
						{
							if (G[objindex] != null)
							{
								MeshRenderer M = RG[objindex];
								int j;
								int jx = M.materials.Length;
								if (jx > 128) jx = 128;
								for (j = 0; j < jx; j++)
								{
									// Low byte is red, then green, then blue; alpha is 1 minus the
									// sent value. For 0x00FF8000 with alpha 0.25 the color is r 0,
									// g 128/255, b 1, a 0.75.
									if (cols[j] != lastcols[objindex * 128 + j])
									{
										uint ix = cols[j];
										ix &= 0x0000ff;
										uint iy = cols[j];
										iy &= 0xff00;
										iy >>= 8;
										uint iz = cols[j];
										iz &= 0xff0000;
										iz >>= 16;
										float fx = ix;
										fx /= 255;
										float fy = iy;
										fy /= 255;
										float fz = iz;
										fz /= 255;
										float fa = 1.0f - alphas[j];
										Color cc = new Color(fx, fy, fz, fa);
										M.materials[j].SetColor(colorid, cc);
										lastcols[objindex * 128 + j] = cols[j];
									}
								}
								// A changed parent moves the wrapper, keeping its world pose.
								// Parent -1, or a parent with no object, puts it under master.
								if (_childof[objindex] != iparentid)
								{
									if (iparentid == -1 || G[iparentid] == null)
									{
										PG[objindex].transform.parent = master.transform;
									}
									else
									{
										PG[objindex].transform.SetParent(G[iparentid].transform, true);
									}
									_childof[objindex] = iparentid;
								}

								// When the parent differs from the one in the OBJ file, the
								// rotation components are negated and the transform update is
								// forced.
								if (iparentid != _orichildof[objindex])
								{
									BHX = -BHX;
									BHY = -BHY;
									BHZ = -BHZ;
									RX = -RX;
									nonpos = true;
									norot = true;
								}
								// Bit 0 of the visibility flags switches the renderer.
								if ((vvisble & 1) != 0)
								{
									MeshRenderer Z = RG[objindex];
									Z.enabled = true;
								}
								else
								{
									MeshRenderer Z = RG[objindex];
									Z.enabled = false;
								}
								if (ostyl != 0)
								{
									MeshRenderer Z = RG[objindex];
									Z.material.SetTextureOffset("_MainTex", new Vector2(ustle, vstle));

								}
								pickables[objindex] = vvpic;
								selectables[objindex] = vvsel;
								visibles[objindex] = vvisble;
								// x, y, z and w come from BHX, BHY, -BHZ and RX. The wrapper gets
								// this rotation and the position divided by GSCALE; the mesh
								// object gets the inner offset divided by GSCALE.
								if (nonpos == true || norot == true)
								{
									Quaternion rotation = new Quaternion(BHX, BHY, -BHZ, RX);
									PG[objindex].transform.localRotation = rotation;
									PG[objindex].transform.localPosition = new Vector3(FX / GSCALE, FY / GSCALE, FZ / GSCALE);
									G[objindex].transform.localPosition = new Vector3(RY / GSCALE, RZ / GSCALE, SS / GSCALE);

								}

							}
						}
					}
				}

			}
		}

	}

	/// <summary>
	/// Reads the config in the layout TaskOnClick writes and maps the stored scale back to a slider
	/// position. It allows small tolerance for 0.1, 0.2 and 0.5 and needs an exact match for 1, 2,
	/// 5 and 10; any other value resets to 1. A missing file lands in the empty catch, and the
	/// defaults stay.
	/// </summary>
	void Start()
	{

		imagetarget = GameObject.Find("ImageTarget");
		vupatstart = GameObject.Find("vup");
		try
		{
			FileStream readStream = File.Open(Application.persistentDataPath + "/vup2.cnf", FileMode.Open, FileAccess.Read);
			Slider arscaleslider = GameObject.Find("dlg/Slider").GetComponent<Slider>();
			// The slider is preset to position 3 (scale 1) before the file is read.
			arscaleslider.value = 3;
			if (readStream != null)
			{
				byte[] readBuffer = new byte[4];

				readStream.Read(readBuffer, 0, 4);
				arscale = BitConverter.ToSingle(readBuffer, 0);
				int len;
				byte[] readBuffer2 = new byte[4];

				readStream.Read(readBuffer2, 0, 4);
				len = BitConverter.ToInt32(readBuffer2, 0);
				if (len > 0)
				{
					byte[] readBuffer3 = new byte[len];

					readStream.Read(readBuffer3, 0, len);
					// Decoded as UTF8, which gives the same text for the ASCII bytes written by
					// TaskOnClick.
					ipaddress = System.Text.Encoding.UTF8.GetString(readBuffer3);

				}
				if (arscaleslider)
				{
					if (arscale >= 0.09 && arscale < 0.11)
					{
						arscaleslider.value = 0;
					}
					else if (arscale >= 0.19 && arscale < 0.21)
					{
						arscaleslider.value = 1;
					}
					else if (arscale >= 0.49 && arscale < 0.51)
					{
						arscaleslider.value = 2;
					}
					else if (arscale == 1)
					{
						arscaleslider.value = 3;
					}
					else if (arscale == 2)
					{
						arscaleslider.value = 4;
					}
					else if (arscale == 5)
					{
						arscaleslider.value = 5;
					}
					else if (arscale == 10)
					{
						arscaleslider.value = 6;
					}
					else
					{
						arscaleslider.value = 3; arscale = 1;
					}
				}

				readStream.Close();
			}
		}
		catch (Exception)
		{
		}
		InputField ipinp = FindObjectOfType<InputField>();
		ipinp.text = ipaddress;

		colorid = Shader.PropertyToID("_Color");
		cols = new uint[128];
		alphas = new float[128];
		pickedpos = new float[3];
		htcpos1 = new float[16];
		htcpos2 = new float[16];
		htcvel1 = new float[6];
		htcvel2 = new float[6];
		htcposh = new float[16];
		htcvelh = new float[6];

		// Keeps Update running while the app is unfocused, so messages are still processed and
		// packets still sent.
		Application.runInBackground = true;

		buffer = new byte[1024 * 1024 * 8];
		sbuffer = new byte[4096];
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0, 0, 0.5f);
		Gizmos.DrawLine(P0, P1);
	}
	/// <summary>
	/// Raycasts from the last touch, where Began sets clicked and Ended clears it, or else from the
	/// screen centre, which sets mouseover. It copies the image target pose, advances the phase
	/// machine, connects in phase 0, processes a pending message and, in phase 4, sends a packet.
	/// </summary>
	void Update()
	{
		mouseover = -1;
		// touch is have higher priority than dragandrotate
		if (Input.touchCount > 0)
		{
			Touch tt = Input.touches[Input.touchCount - 1];
			if (tt.phase == TouchPhase.Ended)
			{
				clicked = -1;
			}
			if (tt.phase == TouchPhase.Began)
			{
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(tt.position);
				if (Physics.Raycast(ray, out hit))
				{
					// Colliders sit on child 0 of a loaded mesh object, and that object carries
					// the vupobj, so the hit's parent gives the object number.
					clicked = hit.transform.parent.GetComponent<vupobj>().num;
					float distance = hit.distance;

					// Points 10 units before and after the hit; a hit at distance 3 gives points
					// at -7 and 13 along the ray. They are converted to master's space and scaled
					// to server units.
					Vector3 near = ray.GetPoint(distance - 10);
					Vector3 far = ray.GetPoint(distance + 10);
					far = master.transform.InverseTransformPoint(far);
					far.x *= GSCALE;
					far.y *= GSCALE;
					far.z *= GSCALE;
					near = master.transform.InverseTransformPoint(near);
					near.x *= GSCALE;
					near.y *= GSCALE;
					near.z *= GSCALE;
					RayP0 = near;
					RayP1 = far;



					Debug.Log(hit.transform.parent.name);
				}
			}
		}
		else
		{
			RaycastHit hit;
			Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);

			Ray ray = Camera.main.ScreenPointToRay(centre);
			if (Physics.Raycast(ray, out hit))
			{
				mouseover = hit.transform.parent.GetComponent<vupobj>().num;
				float distance = hit.distance;

				Vector3 near = ray.GetPoint(distance - 10);
				Vector3 far = ray.GetPoint(distance + 10);
				far = master.transform.InverseTransformPoint(far);
				far.x *= GSCALE;
				far.y *= GSCALE;
				far.z *= GSCALE;
				near = master.transform.InverseTransformPoint(near);
				near.x *= GSCALE;
				near.y *= GSCALE;
				near.z *= GSCALE;
				RayP0 = near;
				RayP1 = far;
				Debug.Log(hit.transform.parent.name);
			}
		}
		if (imagetarget != null)
		{
			// Position is scaled to server units; angles are Euler degrees.
			htcposh[0] = imagetarget.transform.position.x * GSCALE;
			htcposh[1] = imagetarget.transform.position.y * GSCALE;
			htcposh[2] = imagetarget.transform.position.z * GSCALE;
			htcposh[3] = imagetarget.transform.eulerAngles.x;
			htcposh[4] = imagetarget.transform.eulerAngles.y;
			htcposh[5] = imagetarget.transform.eulerAngles.z;
		}

		switch (phase)
		{
			case -2:
				if (System.Environment.TickCount - phase2to1 > 500)
				{
					phase = 0;
				}
				break;
			case 0:
				break;
			// The bar covers 0-50 during connecting and 50-100 during loading; prc 40 while
			// loading shows 70.
			case 1:
				{GameObject dlg3 = GameObject.Find("dlg3");
					if (dlg3 != null)
					{
						dlg3.SetActive(false);
					}
					GameObject pp = GameObject.Find("Progress");
					Renderer rr = pp.GetComponent<Renderer>();
					if (rr)
					{
						rr.enabled = false;
					}
					if (pp)
					{
						ProgressBar.ProgressRadialBehaviour pp1 = pp.GetComponent<ProgressBar.ProgressRadialBehaviour>();
						pp1.Value = prc / 2;
					}
				}
				break;
			case 2:
				{GameObject dlg3 = GameObject.Find("dlg3");
					if (dlg3 != null)
					{
						dlg3.SetActive(false);
					}
					GameObject pp = GameObject.Find("Progress");
					Renderer rr = pp.GetComponent<Renderer>();
					if (rr)
					{
						rr.enabled = false;
					}
					if (pp)
					{
						ProgressBar.ProgressRadialBehaviour pp1 = pp.GetComponent<ProgressBar.ProgressRadialBehaviour>();
						pp1.Value = 50 + prc / 2;
					}
				}
				break;
			// phase 3 comes from the coroutine. Stepping to 4 turns on framed parsing in
			// ReceiveCallback and per-frame sending below.
			case 3:
				txt = string.Empty;
				GameObject dlg2 = GameObject.Find("dlg2");
				if (dlg2 != null)
				{
					dlg2.SetActive(false);
				}
				phase++;
				break;

		}

		// This frame blocks until vup_nconnect returns; on success loading starts.
		if ((phase == 0) && (vup_nconnect(ref NOBJ, ref prpdir)) == 0)
		{
			phase = 2; prc = 0; txt = string.Empty;
			object[] parms = { NOBJ, prpdir };
			StartCoroutine("loadsprites3d", parms);
			// The coroutine has already run up to its first yield, but lastcols is only read by
			// processread, which runs once phase is 4.
			lastcols = new uint[NOBJ * 128];
		}
		if (pleaseprocessread == 1)
		{
			// Clearing the flag after processing releases the socket thread waiting in
			// ReceiveCallback.
			processread();
			pleaseprocessread = 0;
		}
		if (phase == 4)
		{
			int len = preparetosend();
			tcpsend(len);
		}
	}

	/// <summary>
	/// Draws txt centred in the top-left quarter of the screen.
	/// </summary>
	void OnGUI()
	{
		GUIStyle style = new GUIStyle();
		style.alignment = TextAnchor.MiddleCenter;
		style.fontSize = 50;
		GUI.Box(new Rect(0, 0, Screen.width / 2, Screen.height / 2), txt, style);
	}

	void OnDestroy()
	{
		vup_unconnect();

	}
}
