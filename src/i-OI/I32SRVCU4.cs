using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using rennoTix;
public class ixsrvc_l {
  public static void Main(string[] arg_sxi) {
    var z_p = new ii_z_l("SRVC", arg_sxi);
    z_p.srvc_log_file_v(0, "Begin");
    z_p.srvc_log_file_v(1, "Start");

    try {
      var srvc46_n = new ii_srvc_l(z_p, 6);
      var thread46 = new Thread(new ThreadStart(srvc46_n.go_v));
      thread46.Start();
    } catch(Exception e) {
      z_p.srvc_log_file_v(9, "Thread(4)thread_start/" + z_p.message_s(e));
    }

    try {
      var srvc04_n = new ii_srvc_l(z_p, 4);
      var thread04 = new Thread(new ThreadStart(srvc04_n.go_v));
      thread04.Start();
    } catch(Exception e) {
      z_p.srvc_log_file_v(9, "Thread(6)thread_start/" + z_p.message_s(e));
    }
  }
}
internal class ii_srvc_l {
  private ii_z_l z_p;
  int ip46;
  Thread t;
  Socket Socket_n = null;

  public ii_srvc_l(ii_z_l z_ni, int ip46_i) {
    z_p = z_ni;
    ip46 = ip46_i;
  }
  public void go_v() {
    try {
      var ip = ip46 == 4 ? IPAddress.Any : IPAddress.IPv6Any;
      var localEP = new IPEndPoint(ip, z_p.SERVICE_PORT_NO);

      Socket_n = new Socket(localEP.Address.AddressFamily,
          SocketType.Stream, ProtocolType.Tcp);
      Socket_n.ExclusiveAddressUse = false;
      Socket_n.Bind(localEP);
      Socket_n.Listen(Int32.MaxValue);
    } catch(Exception e) {
      z_p.srvc_log_file_v(9, "Socket(" + ip46 + ")Listen/" + z_p.message_s(e));
      return;
    }
    for(;;) {
      try {
        var Socket_n2 = Socket_n.Accept();
        var srvc_n = new ii_srvc2_l(Socket_n2, z_p);
        t = new Thread(new ThreadStart(srvc_n.go_v));
        t.Start();
      } catch(Exception e) {
        z_p.srvc_log_file_v(9, "Socket(" + ip46 + ")start/" + z_p.message_s(e));
      }
    }
  }
  public void abort() {
    try {
      Socket_n.Shutdown(SocketShutdown.Both);
      Socket_n.Close();
      t.Abort();
    } catch(Exception) {
    }
  }
}
internal class ii_srvc2_l {
  private ii_z_l z_p;
  int put_length = 1;
  Socket Socket_n = null;
  byte[] put_yx, get_yx;
  int get_length;
  byte zero_y;
  ii_socket_l socket_n;

  public ii_srvc2_l(Socket Socket_ni, ii_z_l z_ni) {
    z_p = new ii_z_l(z_ni.main_program_s, new string[0]);
    Socket_n = Socket_ni;
    get_yx = new byte[1026];
    put_yx = new byte[1026];
    zero_y = 48;
    put_yx[0] = zero_y;
    socket_n = new ii_socket_l(z_p);
  }
  public void go_v() {
    string command_s = "";
    string file_name_s;
    string remark_s = "";
    int stop = 0;
    for(;;) {
      try {
        get_length = Socket_n.Receive(get_yx, 1026, SocketFlags.None);
      } catch(Exception e) {
        z_p.err_s = "receive/" + z_p.message_s(e);
        stop = 1;
        break;
      }
      string s = z_p.to_utf8_s(get_yx, 1, get_length - 1);

      if(z_p.length(s) < 15) {
        z_p.err_s = "Password error(Length)";
        stop = -1;
        break;
      }
      string now2_s = z_p.substring3_s(z_p.date_time_s(z_p.date_time_now_s(), 0), 8, 6);
      int k;
      for(k = 0; 10 > k; k++) {
        if(true == z_p.e2s_b(z_p.substring3_s(s, 0, 15), z_p.password_n.pwd15_server_name_s(z_p.substring2_s(s, 15) + now2_s))) break;
        now2_s = z_p.before_one_sec_s(now2_s);
      }
      if(10 <= k) {
        z_p.err_s = "Password error";
        stop = -1;
        break;
      }
      s = z_p.substring2_s(s, 16);
      if(true != z_p.dot_dot_check_b(s)) {
        z_p.err_s = "../ found";
        stop = -1;
        break;
      }
      if(zero_y != get_yx[0]) {
        z_p.err_s = z_p.substring2_s(s, 1);
        stop = -1;
        break;
      }
      string[] work_sx = z_p.split_sx(s, ' ');

      if(7 > z_p.count_sx_i(work_sx)) {
        z_p.err_s = z_p.substring2_s(s, 1);
        stop = -1;
        break;
      }
      command_s = work_sx[0];
      file_name_s = work_sx[1];
      z_p.lang_system_s = work_sx[3];
      z_p.test_s = work_sx[4];
      z_p.system_s = work_sx[5];
      string bat_s = work_sx[6];
      if(7 < z_p.count_sx_i(work_sx))
        remark_s = work_sx[7];
      if(z_p.e2s_b(command_s, "SERVER_BAT")) {
        int i, space_i;
        for(i = space_i = 0; z_p.length(s) > i && 2 > space_i; i++)
          if(' ' == z_p.at_s_c(s, i)) space_i++;
        if((stop = z_p.server_bat(bat_s, file_name_s + " " + z_p.substring2_s(s, i))) != 0)
          stop = -1;
        break;
      }
      string file_s = z_p.get_tmp_path_s(z_p.dir_s, "TIME") + remark_s;
      if(z_p.e2s_b(command_s, "SERVER_GET")
         && z_p.e2s_b(file_name_s, "TMP") == false) {
        file_s = (z_p.starts_with_b(file_name_s, "SHARE")
          ? z_p.server_i_file_path_s() + z_p.dir_s + file_name_s
          : z_p.server_file_path_s() + z_p.dir_s + file_name_s + "_" + z_p.test_s)
          + z_p.dir_s + remark_s;
      }
      if('U' == z_p.os_c) file_s = z_p.replace_c_s(file_s, '\\', '/');
      else file_s = z_p.replace_c_s(file_s, '/', '\\');

      if(z_p.e2s_b(command_s, "SERVER_GET")) {
        stop = socket_n.read(Socket_n, file_s);
        break;
      }

      try {
        Socket_n.Send(put_yx, put_length, SocketFlags.None);
      } catch(Exception e) {
        z_p.err_s = "Send/" + z_p.message_s(e);
        stop = 1;
        break;
      }
      stop = socket_n.write(Socket_n, file_s);
      break;
    }

    if(-1 == stop || z_p.e3s_b(command_s, "SERVER_PUT", "SERVER_BAT")) {
      if(-1 == stop) {
        put_yx = z_p.to_utf8_yx("9" + z_p.err_s);
        put_length = put_yx.Length;
      }
      try {
        Socket_n.Send(put_yx, put_length, SocketFlags.None);
      } catch(Exception e) {
        z_p.err_s = "send2/" + z_p.message_s(e);
        stop = 1;
      }
    }

    try {
      Socket_n.Shutdown(SocketShutdown.Both);
    } catch(Exception) {
    }
    try {
      Socket_n.Close();
    } catch(Exception) {
    }
    if(1 == stop && true != z_p.e2s_b(z_p.err_s, ""))
      z_p.srvc_log_file_v(9, z_p.err_s);
  }
}
public class ii_socket_l {
  private ii_z_l z_p;
  public ii_socket_l(ii_z_l z_ni) {
    z_p = z_ni;
  }
  public int read(Socket Socket_ni, string file_si) {
    FileStream fi_n = null;
    BinaryReader br_n = null;
    byte[] get_yx = new byte[1026];
    byte[] put_yx = new byte[1026];
    byte zero_y = 48;
    put_yx[0] = zero_y;
    int length_i;
    int i = 1;
    int return_i = 0;
    int stop = 0;
    try {
      fi_n = new FileStream(file_si, FileMode.Open, FileAccess.Read, FileShare.Read);
      br_n = new BinaryReader(fi_n);
    } catch(Exception e) {
      z_p.err_s = z_p.message_s(e);
      return_i = -1;
      stop = 1;
    }
    while(0 >= stop) {
      try {
        i = br_n.Read(put_yx, 1, 1024) + 1;
      } catch(Exception e) {
        z_p.err_s = z_p.message_s(e);
        return_i = -1;
        break;
      }
      try {
        Socket_ni.Send(put_yx, i, SocketFlags.None);
        length_i = Socket_ni.Receive(get_yx, 1026, SocketFlags.None);
      } catch(Exception e) {
        z_p.err_s = z_p.message_s(e);
        return_i = 1;
        break;
      }
      if(0 == length_i || zero_y != get_yx[0]) {
        if(1 < length_i) z_p.err_s = z_p.to_utf8_s(get_yx, 1, length_i - 1);
        else z_p.err_s = "";
        return_i = 1;
        break;
      }
      if(1 == i) break;
    }
    try {
      if(null != br_n) br_n.Close();
      if(null != fi_n) fi_n.Close();
    } catch(Exception) {
    }
    return return_i;
  }
  public int write(Socket Socket_ni, string file_si) {
    int length_i;
    FileStream fo_n = null;
    BinaryWriter bw_n = null;
    byte[] get_yx = new byte[1026];
    byte[] put_yx = new byte[1026];
    byte zero_y = 48;
    put_yx[0] = zero_y;
    int stop = 0;
    int i = 1;
    bool openB = false;
    while(0 == stop) {

      try {
        length_i = Socket_ni.Receive(get_yx, 1026, SocketFlags.None);
      } catch(Exception e) {
        z_p.err_s = z_p.message_s(e);
        stop = 1;
        break;
      }
      if(0 == length_i || zero_y != get_yx[0]) {
        if(1 < length_i) z_p.err_s = z_p.to_utf8_s(get_yx, 1, length_i - 1);
        else z_p.err_s = "";
        stop = 1;
        break;
      }
      if(null == fo_n) {
        try {
          fo_n = new FileStream(file_si, FileMode.Create, FileAccess.Write, FileShare.Read);
          bw_n = new BinaryWriter(fo_n);
        } catch(Exception e) {
          z_p.err_s = z_p.message_s(e);
          stop = -1;
          break;
        }
        openB = true;
      }
      if(1 >= length_i) break;
      try {
        bw_n.Write(get_yx, 1, length_i - 1);
      } catch(Exception e) {
        z_p.err_s = z_p.message_s(e);
        stop = -1;
        break;
      }
      try {
        Socket_ni.Send(put_yx, i, SocketFlags.None);
      } catch(Exception e) {
        z_p.err_s = z_p.message_s(e);
        stop = 1;
        break;
      }
    }
    try {
      if(null != bw_n) bw_n.Close();
      if(null != fo_n) fo_n.Close();
      if(0 != stop && true == openB) {
        z_p.delete_file_b(file_si, "");
      }
    } catch(Exception) {
    }
    return stop;
  }
}
