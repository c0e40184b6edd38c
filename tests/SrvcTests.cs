using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using rennoTix;
using Xunit;

// Starts the built SRVC.exe under mono with HOME set to a fresh folder, and speaks to it as a client.
public class srvc_fixture_l : IDisposable {
  /// <summary>
  /// Each fixture gets a fresh random home, so server files from separate runs never mix.
  /// </summary>
  public readonly string home_s = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
  public ii_z_l z_p;
  Process process_n;

  public srvc_fixture_l() {
    // HOME is set in this process too, so the paths built by z_p match the server's.
    Environment.SetEnvironmentVariable("HOME", home_s);
    z_p = new ii_z_l("SRVC", new string[0]);
    process_n = mono_n(home_s);
    // Polls up to 100 times at 100 ms, about 10 seconds, until the port accepts a connection.
    for(int i = 0; 100 > i; i++) {
      try { using(var socket_n = new TcpClient("127.0.0.1", z_p.SERVICE_PORT_NO)) return; } catch(SocketException) { Thread.Sleep(100); }
    }
    throw new Exception("SRVC does not listen");
  }
  public static Process mono_n(string home_si, string arg_si = "") {
    var start_n = new ProcessStartInfo("mono", "\"" + typeof(ii_z_l).Assembly.Location + "\" " + arg_si) { UseShellExecute = false };
    start_n.EnvironmentVariables["HOME"] = home_si;
    return Process.Start(start_n);
  }
  /// <summary>
  /// The server is killed and waited for so that the port is released for the next fixture.
  /// </summary>
  public void Dispose() { process_n.Kill(); process_n.WaitForExit(); }
}

public class srvc_test_l : IClassFixture<srvc_fixture_l> {
  readonly ii_z_l z_p;
  readonly string root_s;

  public srvc_test_l(srvc_fixture_l fixture_ni) {
    z_p = fixture_ni.z_p;
    root_s = z_p.server_i_file_path_s() + z_p.dir_s;
  }

  /// <summary>
  /// Request layout is "0" + pwd15 over (request + HHmmss) + request; ago_i backdates the time to
  /// test stale requests.
  /// </summary>
  Socket request_n(string request_si, int ago_i = 0) {
    var socket_n = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
    socket_n.Connect(IPAddress.Loopback, z_p.SERVICE_PORT_NO);
    string time_s = DateTime.Now.AddSeconds(-ago_i).ToString("HHmmss");
    socket_n.Send(z_p.to_utf8_yx("0" + z_p.password_n.pwd15_server_name_s(request_si + time_s) + request_si));
    return socket_n;
  }
  string answer_s(Socket socket_ni) {
    var get_yx = new byte[1026];
    // A single Receive is used, on the assumption that each short answer arrives in one read.
    int length_i = socket_ni.Receive(get_yx);
    return z_p.to_utf8_s(get_yx, 0, length_i);
  }
  string call_s(string request_si, int ago_i = 0) {
    using(var socket_n = request_n(request_si, ago_i)) return answer_s(socket_n);
  }
  byte[] get_yx(string request_si, out string err_s) {
    var data_n = new MemoryStream();
    var get_yx = new byte[1026];
    err_s = "";
    using(var socket_n = request_n(request_si)) {
      for(;;) {
        int length_i = socket_n.Receive(get_yx);
        // A first byte other than '0' carries error text, such as "9...".
        if('0' != get_yx[0]) { err_s = z_p.to_utf8_s(get_yx, 0, length_i); break; }
        // A lone '0' ends the transfer; every other block drops its status byte and is
        // acknowledged with '0' (48).
        if(1 == length_i) break;
        data_n.Write(get_yx, 1, length_i - 1);
        socket_n.Send(new byte[] { 48 });
      }
    }
    return data_n.ToArray();
  }

  [Fact]
  public void start_logs_begin_and_start_v() {
    string log_s = File.ReadAllText(root_s + "TMP" + z_p.dir_s + "LOG_SRVC.TXT");
    Assert.Matches(@"\d{14}\t0\tBegin\n\d{14}\t1\tStart\n", log_s);
  }

  [Fact]
  public void put_then_get_tmp_returns_same_bytes_v() {
    // 2500 bytes go up as blocks of 1024, 1024 and 452, so a short last block is exercised.
    var data_yx = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
    using(var socket_n = request_n(" SERVER_PUT TMP X JA T SYS BAT put.bin")) {
      Assert.Equal("0", answer_s(socket_n));
      for(int i = 0; data_yx.Length > i; i += 1024) {
        socket_n.Send(new byte[] { 48 }.Concat(data_yx.Skip(i).Take(1024)).ToArray());
        Assert.Equal("0", answer_s(socket_n));
      }
      // A lone '0' marks the end of the upload.
      socket_n.Send(new byte[] { 48 });
      Assert.Equal("0", answer_s(socket_n));
    }
    string err_s;
    Assert.Equal(data_yx, get_yx(" SERVER_GET TMP X JA T SYS BAT put.bin", out err_s));
    Assert.Equal("", err_s);
    // This upload is closed without the end marker; the partial file must not stay in TMP/TIME.
    using(var socket_n = request_n(" SERVER_PUT TMP X JA T SYS BAT cut.bin")) {
      Assert.Equal("0", answer_s(socket_n));
      socket_n.Send(new byte[] { 48 }.Concat(data_yx.Take(1024)).ToArray());
      Assert.Equal("0", answer_s(socket_n));
    }
    // Gives the server time to notice the closed connection and clean up.
    Thread.Sleep(500);
    Assert.False(File.Exists(z_p.get_tmp_path_s(z_p.dir_s, "TIME") + "cut.bin"));
  }

  [Fact]
  public void get_reads_system_and_share_folders_v() {
    Directory.CreateDirectory(root_s + "SYS" + z_p.dir_s + "NAME_T");
    File.WriteAllText(root_s + "SYS" + z_p.dir_s + "NAME_T" + z_p.dir_s + "a.txt", "system");
    Directory.CreateDirectory(root_s + "SHARE1");
    File.WriteAllText(root_s + "SHARE1" + z_p.dir_s + "a.txt", "share");
    string err_s;
    // NAME resolves to <system>/NAME_T, while SHARE1 resolves to a folder of that name under the
    // root.
    Assert.Equal("system", z_p.to_utf8_s(get_yx(" SERVER_GET NAME X JA T SYS BAT a.txt", out err_s), 0, 99));
    Assert.Equal("share", z_p.to_utf8_s(get_yx(" SERVER_GET SHARE1 X JA T SYS BAT a.txt", out err_s), 0, 99));
    get_yx(" SERVER_GET NAME X JA T SYS BAT missing.txt", out err_s);
    Assert.StartsWith("9", err_s);
    Assert.Contains("missing.txt", err_s);
    Directory.CreateDirectory(root_s + "SYS2" + z_p.dir_s + "NAME_T");
    File.WriteAllText(root_s + "SYS2" + z_p.dir_s + "NAME_T" + z_p.dir_s + "a.txt", "system2");
    // 3000 requests alternate between SYS and SYS2 over 60 threads, so any mixing of the system
    // folder between concurrent requests shows up as a wrong file.
    var system_sx = Enumerable.Range(0, 3000).Select(i => 0 == i % 2 ? "SYS" : "SYS2").ToArray();
    var got_sx = system_sx.AsParallel().WithDegreeOfParallelism(60).Select(system_s =>
      z_p.to_utf8_s(get_yx(" SERVER_GET NAME X JA T " + system_s + " BAT a.txt", out err_s), 0, 99)).ToArray();
    Assert.Equal(system_sx.Select(system_s => "SYS" == system_s ? "system" : "system2"), got_sx);
  }

  [Fact]
  public void password_is_checked_by_time_and_length_v() {
    // A timestamp 30 seconds old is refused, while one 5 seconds old is accepted further down.
    Assert.Equal("9Password error", call_s(" SERVER_BAT F X JA T SYS none.sh", 30));
    // An empty connection, then one reset by a zero linger, must not stop the server from
    // answering later requests.
    using(var socket_n = new TcpClient("127.0.0.1", z_p.SERVICE_PORT_NO)) { }
    using(var socket_n = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
      socket_n.Connect(IPAddress.Loopback, z_p.SERVICE_PORT_NO);
      socket_n.LingerState = new LingerOption(true, 0);
    }
    Thread.Sleep(500);
    using(var socket_n = new TcpClient("127.0.0.1", z_p.SERVICE_PORT_NO)) {
      // Too short to hold the hash, so the length check answers.
      socket_n.Client.Send(z_p.to_utf8_yx("0short"));
      Assert.Equal("9Password error(Length)", answer_s(socket_n.Client));
    }
    Directory.CreateDirectory(root_s + "SYS");
    File.WriteAllText(root_s + "SYS" + z_p.dir_s + "ok.sh", "exit 0");
    Assert.Equal("0", call_s(" SERVER_BAT F X JA T SYS ok.sh", 5));
  }

  [Fact]
  public void dot_dot_is_refused_v() {
    Assert.Equal("9../ found", call_s(" SERVER_GET ../NAME X JA T SYS BAT a.txt"));
  }

  [Fact]
  public void bat_runs_script_with_arguments_v() {
    Directory.CreateDirectory(root_s + "SYS");
    // The script records its arguments, showing that every request field after the command is
    // passed to it.
    File.WriteAllText(root_s + "SYS" + z_p.dir_s + "echo.sh", "echo \"$@\" > \"$HOME/I/SYS/echo.txt\"");
    Assert.Equal("0", call_s(" SERVER_BAT F1 X JA T SYS echo.sh R1"));
    Assert.Equal("F1 X JA T SYS echo.sh R1\n", File.ReadAllText(root_s + "SYS" + z_p.dir_s + "echo.txt"));
    File.WriteAllText(root_s + "SYS" + z_p.dir_s + "fail.sh", "exit 3");
    Assert.Equal("9fail.sh(3)", call_s(" SERVER_BAT F1 X JA T SYS fail.sh"));
    Assert.StartsWith("9missing.sh(", call_s(" SERVER_BAT F1 X JA T SYS missing.sh"));
  }

  [Fact]
  public void version_version_writes_version_file_and_ends_v() {
    string home_s = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    // A separate home keeps the version file away from the running fixture.
    var process_n = srvc_fixture_l.mono_n(home_s, "VERSION VERSION");
    Assert.True(process_n.WaitForExit(30000));
    Assert.Equal(0, process_n.ExitCode);
    Assert.Equal("32\t1\n", File.ReadAllText(Path.Combine(home_s, "I", "TMP", "VERSION_SRVC.TXT")));
  }

  [Fact]
  public void write_and_read_lines_v() {
    string file_s = root_s + "TMP" + z_p.dir_s + "rw.txt";
    var write_n = new ii_write_l(z_p);
    // OT overwrites and ADD appends; NEW fails when the file already exists.
    Assert.True(write_n.open_b(file_s, "OT", "UTF-8"));
    write_n.write_b("one");
    write_n.write_b("two");
    write_n.write_close_v();
    Assert.True(write_n.open_b(file_s, "ADD", "UTF-8"));
    write_n.write_b("three");
    write_n.write_close_v();
    var read_n = new ii_read_l(z_p);
    Assert.True(read_n.open_b(file_s, "UTF-8"));
    var line_sx = new string[4];
    // read() returns 0 for each line and 1 at the end, so the fourth slot stays null.
    for(int i = 0; 3 > i; i++) { Assert.Equal(0, read_n.read()); line_sx[i] = read_n.read_data_s; }
    Assert.Equal(1, read_n.read());
    read_n.read_close_v();
    Assert.Equal(new[] { "one", "two", "three", null }, line_sx);

    z_p.err_s = "";
    Assert.False(write_n.open_b(file_s, "NEW", "UTF-8"));
    Assert.NotEqual("", z_p.err_s);
    Assert.False(read_n.open_b(file_s, "NO-SUCH"));
    Assert.Equal("Bad Encoding(NO-SUCH)", z_p.err_s);
  }

  [Fact]
  public void dir_lists_files_or_folders_v() {
    string dir_s = root_s + "DIR";
    Directory.CreateDirectory(dir_s + z_p.dir_s + "SUB");
    File.WriteAllText(dir_s + z_p.dir_s + "f.txt", "");
    var dir_n = new ii_dir_l(z_p);
    Assert.True(dir_n.open_b(dir_s, 'F'));
    Assert.True(dir_n.next_b());
    Assert.Equal("f.txt", dir_n.dir_file_s);
    Assert.Matches(@"^\d{14}$", dir_n.last_write_time_s);
    Assert.False(dir_n.next_b());
    // A trailing separator on the folder path is accepted; 'D' lists only folders and 'F' lists
    // only files.
    Assert.True(dir_n.open_b(dir_s + z_p.dir_s, 'D'));
    Assert.True(dir_n.next_b());
    Assert.Equal("SUB", dir_n.dir_file_s);
    Assert.False(dir_n.next_b());
  }

  [Fact]
  public void pwd64_refuses_empty_and_wrong_key_v() {
    Assert.Equal("NG", z_p.password_n.pwd64_s(""));
    Assert.Equal("NG", z_p.password_n.pwd64_s("not a key"));
  }
}
