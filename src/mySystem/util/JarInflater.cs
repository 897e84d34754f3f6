/// <summary>
/// J2MEのJarInflaterクラスの移植
/// J2MEのzipファイル圧縮対応クラスらしい
/// </summary>
using UnityEngine;
using mySystem.io;
using mySystem.ui;
using mySystem.common;

namespace mySystem.util{

public class JarInflater {
  /// <summary>
  /// Entry tables filled by _load; index i in filename_, fileofs_, filesize_ and flag_ describes
  /// the same entry, and fileofs_ points into data_.
  /// </summary>
  private string[] filename_;
  private int[] fileofs_;
  private int[] filesize_;
  private byte[] flag_;
  private byte[] data_;
  private string directory_;

  public JarInflater(byte[] data){  //コンストラクタ
    ByteArrayInputStream istream = null;
    try{
      // The finally block closes the stream even if _load throws; an error from close is only
      // logged.
      istream= new ByteArrayInputStream(data);
      _load(istream);
      return;
    }
    finally{
      if(istream != null){
        try{istream.close();}catch(System.Exception e){Log.println(e);}
        istream = null;
      }
    }
  }

  public JarInflater(InputStream input){  //コンストラクタ
    _load(input);
  }

  private static readonly byte FLAG_DEFLATE = 1;

  /// <summary>
  /// Reads the layout in a fixed order: three integers, filecount UTF-8 names each prefixed by its
  /// length, filecount offsets, filecount sizes, one flag byte per entry, and finally datasize
  /// bytes of payload. Changing the order breaks every later read.
  /// </summary>
  protected void _load(InputStream input) {
    int dat_siz = StreamUtil.readInt(input);//データポインタをーポイントするバッファサイズゲット
    int datasize = StreamUtil.readInt(input);//データサイズゲット
    int filecount = StreamUtil.readInt(input);//ファイルの数ゲット
    filename_ = new string[filecount];
    fileofs_ = new int[filecount];
    filesize_ = new int[filecount];
    flag_ = new byte[filecount];
    for (int i = 0; i < filecount; i++) {
      var nameBuffer = StreamUtil.read(input, StreamUtil.readInt(input));
      filename_[i] = System.Text.Encoding.UTF8.GetString(nameBuffer);
    }
    for (int i = 0; i < filecount; i++)
      fileofs_[i] = StreamUtil.readInt(input);
    for (int i = 0; i < filecount; i++)
      filesize_[i] = StreamUtil.readInt(input);
    // Replaces the array made above with the bytes read, one flag per entry.
    flag_ = StreamUtil.read(input, flag_.Length);
    data_ = StreamUtil.read(input, datasize);
  }
  //クラスのデータを破棄する
  public void close() {
    // After close, _search returns -1, so every lookup returns null or -1.
    data_ = null;//中身のメモリを解放する
    flag_ = null;
    filesize_ = null;
    fileofs_ = null;
    filename_ = null;
    directory_ = null;
  }
  //指定した名前のファイルのinputストリームを返す
  ///name 取得するファイル名
  public InputStream getInputStream(string name) {
    if (directory_ != null) {
      
    }
    int i = _search(name);//-1で返されたらファイルがないことを意味する
    if (i == -1) {
      return null;
    }

    byte[] bytes = null;
    mySystem.io.DataInputStream dataInputStream = null;
    try {
      // Each entry in data_ starts with a four-byte big-endian length. The bytes 00 00 01 00 give
      // 256, and the next 256 bytes are copied out.
      int len =
        (255 & data_[fileofs_[i] + 0]) << 24 |
        (255 & data_[fileofs_[i] + 1]) << 16 |
        (255 & data_[fileofs_[i] + 2]) << 8
        |
        (255 & data_[fileofs_[i] + 3]);
      var temp = new byte[len];
      System.Array.Copy(data_, fileofs_[i] + 4, temp, 0, len);
      // Entries flagged as deflated that also have a non-zero size are refused with an exception
      // instead of being returned.
      if ((flag_[i] & FLAG_DEFLATE) != 0 && filesize_[i] > 0)
        throw new System.Exception("JarInflater.getInputStream() 圧縮には対応していません");
      
      bytes = temp;
      return new ByteArrayInputStream(bytes);
    }
    finally {
      if (dataInputStream != null) {
        try {
          dataInputStream.close();
        }
        catch (System.Exception){ // ignored
          // ignored
        }
      }
      dataInputStream = null;
    }
  }
  //指定した名前のファイルサイズを返す
  ///name 取得するファイル名
  public long getSize(string name) {
    if (directory_ != null) {
      
    }
    int i = _search(name);
    if (i == -1) {
      return -1L;
    }
    return filesize_[i];
  }
  //指定した名前のファイルが存在するか否かを判定する
  ///name 取得するファイル名
  public bool exist(string name) {
    return !(_search(name) == -1);
  }
  //指定した名前のファイルを返す
  ///name 取得するファイル名
  public byte[] getData(string name) {
    if (directory_ != null) {
      
    }
    // getSize doubles as the existence check, so a zero-size entry passes and is still read.
    int i = (int)getSize(name);
    if (i == -1) {
      
      if(Config.PRINT) Log.println("JarInflater.getData: ["+name+"]没有发现");
      return null;
    }

    InputStream inputStream = getInputStream(name);
    if (inputStream == null) {
      return null;
    }
    ByteArrayOutputStream byteArrayOutputStream =new ByteArrayOutputStream();
    byte[] bytes=null;
    byte[] temp=new byte[1024];
    try{
      int len;
      // Copies in 1024-byte chunks until read returns 0 or less.
      while((len=inputStream.read(temp))>0){
        byteArrayOutputStream.write(temp,0,len);
      }
      bytes=byteArrayOutputStream.toByteArray();
    }
    finally {
      if (byteArrayOutputStream != null) {
        try {
          byteArrayOutputStream.close();
        }
        catch (System.Exception){ // ignored
          // ignored
        }
      }
      byteArrayOutputStream = null;
      if (inputStream != null) {
        try {
          inputStream.close();
        }
        catch (System.Exception){ // ignored
          // ignored
        }
      }
      inputStream = null;
    }
    return bytes;
  }
  //このJarInflaterのディレクトリ名を返す
  public string getDirectory() {
    return directory_;
  }
    
  private int _search(string name) {
    if (name == null || filename_ == null) {
      return -1;
    }
    // Names are trimmed and their extension converted before matching. Each candidate from
    // getAccessFilesList is tried in turn, and the first exact match in filename_ wins.
    name = Config.convertExtension(name.Trim());

    var nameList = AssetReader.getAccessFilesList(name);
    foreach(var n in nameList){
      for (int i = 0; i < filename_.Length; i++)
      if (n.Equals(filename_[i])) {
        return i;
      }
    }
    
    return -1;
  }
}
}//ns
