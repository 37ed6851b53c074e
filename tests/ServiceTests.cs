/*
 * Xunit tests of the game's services outside the board: the sound channels and their volumes, the
 * tip line read from the strings file, and in-app purchase results. They also cover the game's TCP
 * client against a loopback listener, and the motion effects on markers, hints and score bullets.
 * Most tests read state through Play, for example the private SoundTool channels by field name.
 * The purchase test captures the engine log in a StringWriter and restores it at the end.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class ServiceTests
{
  [Fact]
  public void SoundPlaysOnItsChannelsAtTheirVolumes()
  {
    Play play = new Play();
    Assert.Equal("bgmClipmainmenu", play.Playing("sourceBGM"));
    Assert.Equal(0.70f, play.Channel("sourceBGM").volume, 3);

    MusicManager music = MusicManager.GetInstance();
    music.PlaySE(MusicManager.SE_CLIP_DESTROY, 100, 1);
    // The rock clip follows at once, yet the destroy clip keeps the channel.
    music.PlaySE(MusicManager.SE_CLIP_ROCK, 100, 1);
    Assert.Equal("seClipDestroy", play.Playing("sourceSE"));
    Assert.Equal(0.36f, play.Channel("sourceSE").volume, 3);

    // Minutes goes to channel 3 and the later One goes to channel 2. After 90 frames only channel
    // 3 is still playing.
    music.PlayHumenVoice(MusicManager.HUMAN_VOICE_MINUTES, 10, 3, 44100);
    music.PlayHumenVoice(MusicManager.HUMAN_VOICE_ONE, 10, 2);
    play.Host.Frames(90);
    Assert.Equal("seMinutes", play.Playing("sourceHumanVoice3"));
    Assert.Equal(1f, play.Channel("sourceHumanVoice3").volume, 3);
    Assert.Null(play.Playing("sourceHumanVoice2"));

    // Changing the sound setting leaves the effect channel's current volume at 0.36.
    MusicManager.SetSoundVolume(0.9f);
    Assert.Equal(0.36f, play.Channel("sourceSE").volume, 3);
    // A zero BGM volume silences the channel without stopping it. A setting of 0.1 brings the
    // volume back to the 0.70 seen at the start.
    MusicManager.SetBGMVolume(0f);
    Assert.Equal(0f, play.Channel("sourceBGM").volume);
    Assert.Equal("bgmClipmainmenu", play.Playing("sourceBGM"));
    MusicManager.SetBGMVolume(0.1f);
    Assert.Equal(0.70f, play.Channel("sourceBGM").volume, 3);
  }

  [Fact]
  public void TipFromTheStringsFileAppearsThenFades()
  {
    Play play = new Play();
    // Waits up to 5000 frames for a tip to appear.
    for (int i = 0; i < 5000 && play.Label("Message-Label") == string.Empty; i++)
      play.Host.Frame();

    string tip = play.Label("Message-Label");
    bool known = false;
    // The tip must match one of strings 60 to 88, compared after trimming.
    for (int id = 60; id <= 88; id++)
      known |= LangManager.GetInstance().GetString(id).Trim() == tip;
    Assert.True(known, tip);
    Assert.Contains("Message-Label: " + tip, play.Host.Show());
    play.Host.Frames(200);
    Assert.DoesNotContain("Message-Label: " + tip, play.Host.Show());
  }

  [Fact]
  public void PurchaseResultsPayAndReport()
  {
    StringWriter log = new StringWriter();
    UnityEngine.Engine.log = log;
    try
    {
      Play play = new Play();
      Assert.Contains("content request 'bootup'", log.ToString());
      GameEngine engine = play.Engine;

      // Purchasing is set first so that the result must clear it.
      IAPConnection.GetInstance().Purchasing = true;
      engine.PurchaseCorns("12000C");
      Assert.Equal(150 + 12000, Play.User.Corns);
      Assert.False(IAPConnection.GetInstance().Purchasing);
      Assert.Contains("Text-Label: Purchase succeed. Have fun!!", play.Host.Show());

      // 2MIN sets only Plus2Min, and a RESTORE- product is reported as a restore.
      engine.PurchaseCorns("2MIN");
      Assert.True(Play.User.Plus2Min);
      Assert.False(Play.User.Plus5Min);
      engine.PurchaseCorns("RESTORE-5M");
      Assert.True(Play.User.Plus5Min);
      Assert.Contains("Text-Label: Restore succeed. Have fun!!", play.Host.Show());

      Assert.DoesNotContain("ads disabled", log.ToString());
      // FULL both turns off ads and adds 99999 coins.
      engine.PurchaseCorns("FULL");
      Assert.Contains("ads disabled", log.ToString());
      Assert.Equal(150 + 12000 + 99999, Play.User.Corns);

      // A failed purchase shows its reason in brackets and leaves the coins unchanged.
      engine.PurchaseCorns("FAIL", "cancelled");
      Assert.Contains("Text-Label: Purchase failed! [cancelled]", play.Host.Show());
      Assert.Equal(150 + 12000 + 99999, Play.User.Corns);
    }
    finally
    {
      // Puts the log back to TextWriter.Null so later tests do not write into this writer.
      UnityEngine.Engine.log = TextWriter.Null;
    }
  }

  [Fact]
  public void TcpClientSendsAndReceivesThroughALoopbackServer()
  {
    // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    try
    {
      // TcpClient here is the game's own singleton. The peer below names
      // System.Net.Sockets.TcpClient in full to tell the two apart.
      TcpClient client = TcpClient.GetInstance();
      client.SetServerAddress("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
      client.ConnectServer();
      using (System.Net.Sockets.TcpClient peer = listener.AcceptTcpClient())
      {
        NetworkStream stream = peer.GetStream();
        client.SendData(new byte[] { 1, 2 });
        client.SendData("hi");
        byte[] received = new byte[4];
        int count = 0;
        // Read may return fewer bytes than asked for, so the loop keeps reading until all four
        // have arrived.
        while (count < 4)
          count += stream.Read(received, count, 4 - count);
        // The byte send and the string send arrive in order on one stream.
        Assert.Equal(new byte[] { 1, 2, (byte)'h', (byte)'i' }, received);

        stream.Write(Encoding.ASCII.GetBytes("ok"), 0, 2);
        client.ReceiveData();
      }
    }
    finally
    {
      listener.Stop();
    }
  }

  [Fact]
  public void MarkersAndBulletsMoveAsTheySit()
  {
    Play play = Play.Started(1);
    // Starting rotation and scale, compared once the effects have run.
    Quaternion marker = play.Host.ChuiMarker.transform.localRotation;
    Vector3 pointer = play.Host.Pointer.transform.localScale;
    play.Group(5, 0, 2, 1, 2, 2, 2);
    play.Group(3, 1, 4, 2, 4, 3, 4);
    play.Host.Touch(1, 2);
    play.Host.Frames(5);
    // Breaking the first group releases a score bullet, whose rotation must change within three
    // frames.
    ScoreBulet bullet = (ScoreBulet)UnityEngine.Object.FindObjectOfType(typeof(ScoreBulet));
    Quaternion spin = bullet.transform.localRotation;
    play.Host.Frames(3);
    Assert.NotEqual(spin.z, bullet.transform.localRotation.z);

    play.Settle();
    play.Host.Click("Hint");
    play.Host.Frame();
    // The hint's jumping marker must change height between frames.
    GameObject hint = Hint(play);
    float height = hint.transform.localPosition.y;
    play.Host.Frames(3);
    Assert.NotEqual(height, hint.transform.localPosition.y);
    Assert.NotEqual(marker.z, play.Host.ChuiMarker.transform.localRotation.z);
    Assert.NotEqual(pointer.x, play.Host.Pointer.transform.localScale.x);
  }

  static GameObject Hint(Play play)
  {
    // Returns the first SniffMovement of type JUMP, or null if there is none.
    foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(SniffMovement)))
    {
      SniffMovement sniff = (SniffMovement)o;
      if (sniff._type == SniffMovement.SniffType.JUMP)
        return sniff.gameObject;
    }
    return null;
  }
}
