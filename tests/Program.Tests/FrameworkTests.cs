/*
 * Tests three things. FormManager must run each form's lifecycle callbacks in stack order. The
 * data stream writers, the array helpers and MyConnection's long helpers must read back what they
 * wrote. MyConnection must report the MC error header of the in-process stub server, and a failure
 * when the server is gone.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.form;
using mySystem.io;
using Xunit;

public class FrameworkTests
{
	/// <summary>
	/// Logs each lifecycle callback with its form's id into a list shared by all three forms, so
	/// one list shows the order across forms.
	/// </summary>
	private class StepForm : FormBase
	{
		public List<string> log;
		public StepForm(int id, List<string> log) : base(id) { this.log = log; }
		public override bool init() { log.Add("init" + id_); return true; }
		public override bool update() { log.Add("update" + id_); return true; }
		public override bool resume() { log.Add("resume" + id_); return true; }
		public override bool finish() { log.Add("finish" + id_); return true; }
		public override void draw(mySystem.ui.Graphics g) { }
		public override int getTouchValue(int type, int index) { return 0; }
		public override void setTouchValue(int type, int value) { }
	}

	[Fact]
	public void FormStackPushesPopsAndChanges()
	{
		List<string> log = new List<string>();
		FormManager fm = new FormManager();
		StepForm a = new StepForm(1, log), b = new StepForm(2, log), c = new StepForm(3, log);
		fm.changeCurrentForm(a);
		Assert.True(fm.push(b));
		Assert.False(fm.push(b));				// already on the stack
		Assert.Same(b, fm.getTopForm());
		Assert.Same(a, fm.getForm(0));
		Assert.True(b.pop());					// a form takes itself off; the one below resumes
		Assert.Same(a, fm.getTopForm());
		fm.push(b);
		fm.changeCurrentForm(c);				// finishes the whole stack, top first
		Assert.Equal(1, fm.getFormsNum());
		Assert.True(fm.pop());
		Assert.False(fm.pop());
		Assert.Null(fm.getTopForm());
		// Trace: a inits 1 and push b inits 2. b.pop finishes 2 and resumes 1, and the second push
		// of b inits 2 again. changeCurrentForm(c) finishes 2 then 1 and inits 3. fm.pop finishes
		// 3 and empties the stack, so the next pop returns false.
		Assert.Equal(new[] { "init1", "init2", "finish2", "resume1", "init2", "finish2", "finish1", "init3", "finish3" }, log);
	}

	[Fact]
	public void DataStreamsAndSaveHelpersRoundTrip()
	{
		ByteListOutputStream bytes = new ByteListOutputStream();
		DataOutputStream dos = new DataOutputStream(bytes);
		dos.writeInt(-7);
		dos.writeLong(1L << 40);
		dos.writeUTF("公园 A");
		MyConnection.writeIntArrayToSp(dos, new int[] { 3, -1, 70000 });
		// A null array is written as well and must read back as null, not as an empty array.
		MyConnection.writeIntArrayToSp(dos, null);
		MyConnection.writeStringArrayToSp(dos, new string[] { "鱼", "" });
		MyConnection.writeLongToSp(dos, -5L);
		byte[] data = bytes.toByteArray();
		// -7 as a 32-bit int is 0xFFFFFFF9, so the bytes come most significant first.
		Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xF9 }, data[0..4]);	// Java byte order

		DataInputStream dis = new DataInputStream(new ByteArrayInputStream(data));
		Assert.Equal(-7, dis.readInt());
		Assert.Equal(1L << 40, dis.readLong());
		Assert.Equal("公园 A", dis.readUTF());
		Assert.Equal(new int[] { 3, -1, 70000 }, MyConnection.readIntArrayFromSp(dis));
		Assert.Null(MyConnection.readIntArrayFromSp(dis));
		Assert.Equal(new string[] { "鱼", "" }, MyConnection.readStringArrayFromSp(dis));
		Assert.Equal(-5L, MyConnection.readLongFromSp(dis));
	}

	[Fact]
	public void ConnectReportsTheServersErrorHeaderAndAMissingServer()
	{
		using (GameServerStub.Server server = GameServerStub.Server.Start(0))
		{
			// Points GAME_SERVER at the stub server, so calls to the .invalid host are expected to
			// reach it.
			Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
			string url = "http://game.invalid/cgi/get_score.php?uid=U1&pid=14&m=0";
			Assert.NotNull(MyConnection.connect(url, null, true));
			Assert.Equal(MyConnection.HTTP_OK, MyConnection.getErrorCode());

			server.MyMenu = false;				// the server answers <!--MC=-1,...--> to a non-member
			Assert.ThrowsAny<Exception>(() => MyConnection.connect(url, null, true));
			Assert.Equal(MyConnection.HTTP_NOMYMENU, MyConnection.getErrorCode());
			Assert.False(string.IsNullOrEmpty(MyConnection.getErrorText()));
			Assert.NotNull(MyConnection.connect(url, null, false));	// unchecked calls skip the header
		}
		// The server is disposed by now, but GAME_SERVER still names its port, so this checked
		// call is expected to fail and leave a non-OK error code.
		Assert.ThrowsAny<Exception>(() => MyConnection.connect("http://game.invalid/cgi/regist.php", null, true));
		Assert.NotEqual(MyConnection.HTTP_OK, MyConnection.getErrorCode());
	}
}
