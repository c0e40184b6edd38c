using System;
using System.Text;
using System.Drawing.Text;
using System.Collections;
using System.Web;
using System.Media;
using System.Net.Mail;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IX509 = System.Security.Cryptography.X509Certificates;
using rennoTix;
using Microsoft.Win32.SafeHandles;

public class ii_obfuscate_l { public readonly string s = ""; }
public class ii_dir_l {
  ii_z_l dir_z_p;
  char dir_file_c;
  string[] dir_file_sx;
  int sw = 0, cnt = 0;
  int dir = 0;
  public string dir_file_s = "", last_write_time_s = "";
  public ii_dir_l(ii_z_l z_ni) { dir_z_p = z_ni; }
  public bool next_b() {
    if(0 == sw || cnt >= dir_z_p.count_sx_i(dir_file_sx)) { close_v(); return false; }
    dir_file_s = dir_z_p.substring2_s(dir_file_sx[cnt], dir);
    last_write_time_s = dir_z_p.date_time_s(Directory.GetLastWriteTime(dir_file_sx[cnt]), 0);
    cnt++;
    return true; }
  public bool open_b(string dir_si, char dir_file_ci) {
    dir_file_c = dir_file_ci;
    close_v();
    if(0 == dir_z_p.length(dir_si) ||
      dir_z_p.at_s_c(dir_z_p.dir_s,0) !=
      dir_z_p.at_s_c(dir_si, dir_z_p.length(dir_si) - 1))
      dir_si = dir_si + dir_z_p.dir_s;
    dir = dir_z_p.length(dir_si);

    try {
      if('F' == dir_file_c)
        dir_file_sx = Directory.GetFiles(dir_si, "*");
      else
        dir_file_sx = Directory.GetDirectories(dir_si, "*");
    } catch(Exception e) { dir_z_p.err_s = dir_z_p.message_s(e); return false; }
    sw = 1;
    return true; }
  public void close_v() {
    if(0 == sw) return;
    cnt = 0;
    sw = 0;
    dir = 0;
    dir_file_sx.Initialize();
    dir_file_s = last_write_time_s = "";
  }
}
public class ii_password_l {
  ii_z_l password_z_p;
  public ii_password_l(ii_z_l z_ni) { password_z_p = z_ni; }

  public string pwd64_s(string s_si) {
    if(password_z_p.e2s_b(s_si, "") == true) return "NG";
    return pwd64_s(s_si, password_z_p.setup_s, password_z_p.server_name_s);
  }
  public string pwd64_s(string s_si, string compa_si, string compu_si) {
    string compa2_s = compa_si + "elMAr" + compa_si + "fredrickS",
      compu2_s = compu_si + "linDa" + compu_si + "harOLDo";
    char num_c;
    int i = 0;
    int tmp1O_i = 8, tmp2O_i = 31;
    int int1 = 0, int2 = 0;
    string out_s = "";

    for(i = 0; password_z_p.length(compa2_s) > i; i++) tmp1O_i += password_z_p.at_s_i(compa2_s, i) * (i + 8 + tmp1O_i);
    for(i = 0; password_z_p.length(compu2_s) > i; i++) tmp2O_i += password_z_p.at_s_i(compu2_s, i) * (i + 24 + tmp2O_i);

    int limit_i = 0;
    for(i = 0; 64 > i; i++) {
      if(0 > tmp1O_i) tmp1O_i = limit_i - tmp1O_i;
      if(0 > tmp2O_i) tmp2O_i = limit_i - tmp2O_i;
      int1 = tmp2O_i % password_z_p.length(compa2_s);
      int2 = tmp1O_i % password_z_p.length(compu2_s);
      tmp2O_i = password_z_p.at_s_i(compa2_s, int1) * (i + tmp2O_i + 11) + (i * 8 + int1 * 24);
      tmp1O_i = password_z_p.at_s_i(compu2_s, int2) * (i + tmp1O_i + 6) + i * 8 + int2 * 31;
      num_c = (char)((4064 & ((4 * tmp1O_i + 11 * i) * (3 * tmp2O_i + 6 * i))) >> 5);
      if(33 > num_c) num_c = (char)(password_z_p.to_c_i(num_c) + '0');
      if(127 == num_c) num_c = ' ';

      if(password_z_p.e2s_b(s_si, "") == true) {
        out_s += password_z_p.to_c_s(num_c);
      } else if(num_c != password_z_p.at_s_i(s_si, i)) return "NG";
    }
    if(password_z_p.e2s_b(s_si, "") == false && password_z_p.e2s_b(out_s, "") == true) out_s = "OK";
    return out_s;
  }
  public string pwd15_setup_s(string i_s) {
    return pwd15_s("Z0" + password_z_p.setup_s + "9A", password_z_p.setup_s + "A90Z", i_s);
  }
  public string pwd15_server_name_s(string i_s) {
    return pwd15_s("fredricks", password_z_p.server_name_s, i_s);
  }
  public string pwd15_s(string work1_si, string work2_si, string s_si) {
    int[] data1 = new int[15];
    int[] data2 = new int[15];
    int[] data3 = new int[15];
    int[] data4 = new int[15];
    char[] out_s = new char[15];
    int i, j;
    int kansu1 = 9;
    int kansu2 = 15;
    int kansu3 = 5;
    int k = 0;
    for(i = 0; 15 > i; i++) { data2[i] = data3[i] = 0; }
    work1_si = work1_si + "greenhill";
    s_si = s_si + "maplegrove0000000";
    work2_si = work2_si + "northco";
    j = 0;
    for(i = j = k = 0; password_z_p.length(s_si) > j; j++) {
      if(9 < i) { i = 0; k = 1; }
      data2[i] = password_z_p.at_s_i(s_si, j) * (i + 1) * (j + 2) * (1 == k ? data2[i] + 2 : i);
      kansu1 += data2[i] * (j + 3);
      i++;
    }
    i = j = 0;
    while(15 > i) { if(password_z_p.length(work1_si) <= j) j = 0;
      data1[i] = password_z_p.at_s_i(work1_si, j) * (i + 4) * (j + 5);
      kansu2 += data1[i] * (j + 6);
      i++;
      j++;
    }
    i = j = 0;
    while(15 > i) {
      if(password_z_p.length(work2_si) <= j) j = 0;
      data3[i] += password_z_p.at_s_i(work2_si, j) * (i + 7) * (j + 8);
      kansu3 += data3[j] - i - j;
      i++;
      j++;
    }
    for(i = 0; 15 > i; i++) {
      for(j = 0; 15 > j; j++) {
        data4[i] = data1[j] * (kansu1 + j) / 5 - data2[j] * (kansu2 + i) / 6 + data3[j] * (kansu3 + i + j) / 7;
        kansu1 += data2[j] * (-i - j + 3);
        kansu3 += data3[j] * (i - j + 4);
        kansu2 += data1[j] * (i + j + 5);
      }
    }
    for(i = 0; 15 > i; i++) {
      data4[i] = (data4[i] & 255) >> 1;
      if(32 > data4[i]) data4[i] += 32;
      if(127 == data4[i]) data4[i] = (i <= 0 ? 126 : data4[i - 1]);
    }

    for(i = 0; 15 > i; i++) {
      out_s[i] = (char)data4[i];
      if('\\' == out_s[i]) out_s[i] = 'y';
    }
    return password_z_p.to_cx_s(out_s, 15);
  }
}
public class ii_print_l {
  public string command_s = "";
  public int data = 0;
  public string data_s = "";
  public string etc_s = "";
  public int index = 0, cnt = 0;
  public float x = 0, y = 0, x2 = 0, y2 = 0;
  public float etc1 = 0, etc2 = 0, etc3 = 0;
  public ii_print_l() {}
  public ii_print_l(ii_print_l p_ni) {
    command_s = p_ni.command_s;
    data = p_ni.data;
    data_s = p_ni.data_s;
    etc_s = p_ni.etc_s;
    index = p_ni.index;
    cnt = p_ni.cnt;
    x = p_ni.x;
    y = p_ni.y;
    x2 = p_ni.x2;
    y2 = p_ni.y2;
    etc1 = p_ni.etc1;
    etc2 = p_ni.etc2;
    etc3 = p_ni.etc3;
  }
}
public class ii_read_l {
  ii_z_l read_z_p;
  FileStream read_FileStream_n = null;
  StreamReader StreamReader_n = null;
  public string read_file_s = "";
  public string read_data_s = "";
  public string read_name_s = "";
  public ii_read_l(ii_z_l z_ni) { read_z_p = z_ni; }

  public int read() {
    if(null == read_FileStream_n) { read_z_p.err_s = "not open read"; return 5; }
    try {
      while(true) {
        read_data_s = StreamReader_n.ReadLine();
        if(null == read_data_s) { read_data_s = ""; return 1; }
        if(1 == read_z_p.length(read_data_s) && 26 == read_z_p.at_s_c(read_data_s, 0)) continue;
        break;
      }
    } catch(Exception e) { read_z_p.err_s = read_z_p.message_s(e); read_close_v(); return 5; }
    return 0;
  }
  public bool open_b(string file_si, string encoding_si) {
    if(null != read_FileStream_n) { read_z_p.err_s = "already open read"; return false; }
    read_file_s = file_si;
    try {
      System.Text.Encoding encoding2_n = read_z_p.encoding_n(encoding_si);
      if(null == encoding2_n) { read_z_p.err_s = "Bad Encoding(" + encoding_si + ")"; return false; }
      read_FileStream_n = new FileStream(read_file_s, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      if(read_z_p.e2s_b(encoding_si, "") || read_z_p.e2s_b(encoding_si, "/")
        && 'W' != read_z_p.os_c) {
        StreamReader_n = new StreamReader(read_FileStream_n);
      } else StreamReader_n = new StreamReader(read_FileStream_n, encoding2_n);
    } catch(Exception e) { read_z_p.err_s = read_z_p.message_s(e); read_close_v(); return false; }
    return true;
  }
  public void read_close_v() {
    try { if(null != StreamReader_n) StreamReader_n.Close(); } catch(Exception) { }
    try { if(null != read_FileStream_n) read_FileStream_n.Close(); } catch(Exception) { }
    StreamReader_n = null;
    read_FileStream_n = null;
  }
}
public class ii_version_l {
  ii_z_l z_p;
  public readonly int VERSION2 = 1;
  public readonly int VERSION1 = 32;
  public readonly int VERSION_PRINT = 11;
  public readonly int VERSION_CHART = 1;
  public ii_version_l(ii_z_l z_ni) { z_p = z_ni; }
  public bool version_b(ArrayList s_arg_ai) {
    if(2 != z_p.count_s_i(s_arg_ai)) return false;
    if(!z_p.e2s_b(z_p.upper_s(z_p.at_s(s_arg_ai, 0)), "VERSION") ||
       !z_p.e2s_b(z_p.upper_s(z_p.at_s(s_arg_ai, 1)), "VERSION")) return false;

    string dir_s = z_p.os_drive_s + z_p.dir_s + "I" + z_p.dir_s + "TMP" + z_p.dir_s + "VERSION_" + z_p.main_program_s + ".TXT";
   
    var write_n = new ii_write_l(z_p);
    if(true == write_n.open_b(dir_s, "OT", "/"))
    {
      if(z_p.e2s_b(z_p.main_program_s, "ICHART"))
      {
        write_n.write_b(z_p.to_i_s(VERSION_CHART));
      }
      else if(z_p.e2s_b(z_p.main_program_s, "IPRINT"))
      {
        write_n.write_b(z_p.to_i_s(VERSION_PRINT));
      }
      else
      {
        write_n.write_b(z_p.to_i_s(VERSION1) + "\t" + z_p.to_i_s(VERSION2));
      }
      write_n.write_close_v();
    }
    return true;
  }
}
public class ii_write_l {
  string record_end_s;
  ii_z_l write_z_p;
  public string write_file_s = "";
  public string write_name_s = "";
  FileStream write_FileStream_n = null;
  StreamWriter StreamWriter_n = null;

  readonly string UNIX_RECORD_END_S = "\n";
  readonly string WINDOWS_RECORD_END_S = "\r\n";
  public ii_write_l(ii_z_l z_ni) { write_z_p = z_ni; }

  public bool write_b(string data_si) {
    if(null == write_FileStream_n) { write_z_p.err_s = "not open write"; return false; }
    try {
      StreamWriter_n.Write(data_si + record_end_s);
    } catch(Exception e) { write_z_p.err_s = write_z_p.message_s(e); write_close_v(); return false; }
    return true;
  }
  public bool open_b(string file_si, string append_si, string encoding_si) {
    string[] enc_sx = write_z_p.split_sx(encoding_si, ',');
    string newline_s = "";
    if(1 < write_z_p.count_sx_i(enc_sx)) {
      encoding_si = write_z_p.trim_s(enc_sx[0]);
      newline_s = write_z_p.trim_s(write_z_p.upper_s(enc_sx[1]));
    }
    if(null != write_FileStream_n) { write_z_p.err_s = "already open write"; return false; }
    if((write_z_p.e2s_b(newline_s, "") == false || write_z_p.os_c == 'W') &&
      write_z_p.e2s_b(newline_s, "U") == false) record_end_s = WINDOWS_RECORD_END_S;
    else record_end_s = UNIX_RECORD_END_S;
    write_file_s = file_si;
    System.Text.Encoding encoding2_n = write_z_p.encoding_n(encoding_si);
    if(null == encoding2_n) { write_z_p.err_s = "Bad Encoding(" + encoding_si + ")"; return false; }
    try {
      write_FileStream_n = new FileStream(write_file_s,
       write_z_p.e2s_b(append_si, "ADD") ? FileMode.Append :
       (write_z_p.e2s_b(append_si, "OT") == false) ? FileMode.CreateNew : FileMode.Create,
         FileAccess.Write, FileShare.Read);

      if(write_z_p.e2s_b(encoding_si, "/") == true && 'W' != write_z_p.os_c || write_z_p.e2s_b(encoding_si, "") == true) {
        StreamWriter_n = new StreamWriter(write_FileStream_n);
      } else StreamWriter_n = new StreamWriter(write_FileStream_n, encoding2_n);
    } catch(Exception e) { write_z_p.err_s = write_z_p.message_s(e); write_close_v(); return false; }
    return true;
  }
  public void write_close_v() {
    try { if(null != StreamWriter_n) StreamWriter_n.Close(); } catch(Exception) { }
    try { if(null != write_FileStream_n) write_FileStream_n.Close(); } catch(Exception) { }
    StreamWriter_n = null;
    write_FileStream_n = null;
  }
}
