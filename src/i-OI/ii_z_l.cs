using System;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace rennoTix {
/// <summary>
/// Shared helpers for paths, logging, scripts and clamped string access; the constructor resolves
/// every path from the OS and the environment.
/// </summary>
public class ii_z_l {
  public readonly int SERVICE_PORT_NO = 40032;
  /// <summary>
  /// Only setup_s gets the empty-string initializer; the other four stay null until the constructor
  /// sets them.
  /// </summary>
  public string main_program_s, os_drive_s, dir_s, server_name_s, setup_s = "";
  public string err_s = "", lang_system_s = "", test_s = "", system_s = "";
  public char os_c;
  public ii_password_l password_n;

  public ii_z_l(string main_program_si, string[] arg_sxi) {
    main_program_s = main_program_si;
    os_c = PlatformID.Win32NT == Environment.OSVersion.Platform ? 'W' : 'U';
    dir_s = to_c_s(Path.DirectorySeparatorChar);
    // Root of all server files: SystemDrive on Windows, HOME elsewhere, so HOME=/tmp/x gives
    // server_i_file_path_s() = /tmp/x/I.
    os_drive_s = Environment.GetEnvironmentVariable('W' == os_c ? "SystemDrive" : "HOME");
    password_n = new ii_password_l(this);
    server_name_s = Environment.MachineName;
    // dir_s and os_drive_s must already be set, because get_tmp_path_s builds the path from them.
    Directory.CreateDirectory(get_tmp_path_s(dir_s, "TIME"));
    // A true result ends the process with exit code 0, before the caller gets the object.
    if(true == new ii_version_l(this).version_b(new ArrayList(arg_sxi))) Environment.Exit(0);
  }

  public string server_i_file_path_s() { return os_drive_s + dir_s + "I"; }
  public string server_file_path_s() { return server_i_file_path_s() + dir_s + system_s; }
  /// <summary>
  /// For example, ("/", "TIME") gives &lt;root&gt;/I/TMP/TIME/, while ("", "") gives
  /// &lt;root&gt;/I/TMP with no trailing separator.
  /// </summary>
  public string get_tmp_path_s(string dir_si, string name_si) {
    return server_i_file_path_s() + dir_s + "TMP" + dir_si + name_si + dir_si;
  }
  public void srvc_log_file_v(int level_i, string s_si) {
    var write_n = new ii_write_l(this);
    // If the file cannot be opened, the log line is dropped without an error.
    if(true != write_n.open_b(get_tmp_path_s("", "") + dir_s + "LOG_" + main_program_s + ".TXT", "ADD", "/")) return;
    // Line layout is a 14-digit timestamp, a tab, the level, a tab, then the text.
    write_n.write_b(date_time_s(date_time_now_s(), 0) + "\t" + to_i_s(level_i) + "\t" + s_si);
    write_n.write_close_v();
  }
  public int server_bat(string bat_si, string arg_si) {
    // Only the script path is quoted, so it may hold spaces; arg_si is passed through as it
    // stands.
    string bat_s = "\"" + server_file_path_s() + dir_s + bat_si + "\" " + arg_si;
    try {
      var process_n = Process.Start(new ProcessStartInfo('W' == os_c ? "cmd" : "sh",
        ('W' == os_c ? "/c " : "") + bat_s) { UseShellExecute = false });
      process_n.WaitForExit();
      // Returns 0 on success, the exit code with err_s set to "name(code)" on failure, or -1 if
      // the process could not start.
      if(0 == process_n.ExitCode) return 0;
      err_s = bat_si + "(" + to_i_s(process_n.ExitCode) + ")";
      return process_n.ExitCode;
    } catch(Exception e) { err_s = message_s(e); return -1; }
  }
  public bool delete_file_b(string file_si, string s_si) {
    try { File.Delete(file_si); } catch(Exception e) { err_s = s_si + message_s(e); return false; }
    return true;
  }

  public string message_s(Exception e) { return e.Message; }
  public string to_utf8_s(byte[] s_yxi, int start_i, int count_i) {
    // Start and count are clamped so no range throws; for 5 bytes, (2, 99) reads 3 bytes and (7,
    // 3) gives "".
    start_i = Math.Max(0, Math.Min(start_i, s_yxi.Length));
    return Encoding.UTF8.GetString(s_yxi, start_i, Math.Max(0, Math.Min(count_i, s_yxi.Length - start_i)));
  }
  public byte[] to_utf8_yx(string s_si) { return Encoding.UTF8.GetBytes(s_si); }
  public int length(string s_si) { return s_si.Length; }
  public string substring2_s(string s_si, int start_i) { return substring3_s(s_si, start_i, s_si.Length); }
  public string substring3_s(string s_si, int start_i, int count_i) {
    start_i = Math.Max(0, Math.Min(start_i, s_si.Length));
    return s_si.Substring(start_i, Math.Max(0, Math.Min(count_i, s_si.Length - start_i)));
  }
  /// <summary>
  /// Out-of-range indexes return '\0' instead of throwing.
  /// </summary>
  public char at_s_c(string s_si, int i) { return 0 <= i && s_si.Length > i ? s_si[i] : '\0'; }
  public int at_s_i(string s_si, int i) { return at_s_c(s_si, i); }
  public string upper_s(string s_si) { return s_si.ToUpper(); }
  public string trim_s(string s_si) { return s_si.Trim(); }
  public string[] split_sx(string s_si, char c_ci) { return s_si.Split(c_ci); }
  public int count_sx_i(string[] s_sxi) { return s_sxi.Length; }
  public int count_s_i(ArrayList s_ai) { return s_ai.Count; }
  public string at_s(ArrayList s_ai, int i) { return (string)s_ai[i]; }
  public bool starts_with_b(string s_si, string head_si) { return s_si.StartsWith(head_si, StringComparison.Ordinal); }
  public string replace_c_s(string s_si, char from_ci, char to_ci) { return s_si.Replace(from_ci, to_ci); }
  public bool e2s_b(string a_si, string b_si) { return a_si == b_si; }
  public bool e3s_b(string a_si, string b_si, string c_si) { return a_si == b_si || a_si == c_si; }
  public int to_c_i(char c_ci) { return c_ci; }
  public string to_c_s(char c_ci) { return c_ci.ToString(); }
  public string to_cx_s(char[] c_cxi, int n_i) { return new string(c_cxi, 0, n_i); }
  public string to_i_s(int i) { return i.ToString(); }
  public DateTime date_time_now_s() { return DateTime.Now; }
  /// <summary>
  /// The output is always 14 digits, yyyyMMddHHmmss, whatever format_i is.
  /// </summary>
  public string date_time_s(DateTime date_time_ni, int format_i) { return date_time_ni.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture); }
  public string before_one_sec_s(string time_si) {
    // Only the time of day is kept, so "000000" wraps to "235959"; input that is not HHmmss throws
    // FormatException.
    return DateTime.ParseExact(time_si, "HHmmss", CultureInfo.InvariantCulture).AddSeconds(-1).ToString("HHmmss", CultureInfo.InvariantCulture);
  }
  public bool dot_dot_check_b(string s_si) { return !s_si.Contains("../") && !s_si.Contains("..\\"); }
  public Encoding encoding_n(string name_si) {
    // An empty name or "/" means the platform default encoding; an unknown name returns null,
    // which callers must check.
    if(e3s_b(name_si, "", "/")) return Encoding.Default;
    try { return Encoding.GetEncoding(name_si); } catch(Exception) { return null; }
  }
}
}
