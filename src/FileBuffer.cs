/*
 * Reads a file front to back in chunks of 4096 bytes. The file is opened read-only but shared for
 * writing, so other writers are not locked out. The stream closes itself once it reaches the end
 * of the file.
 */
using System;
using System.IO;

namespace elritor
{
	class FileBuffer
	{
		const int BUFSIZE = 4096;

		String name;
		byte[] buf;
		public long Length;
		FileStream InStream;
		public long count;

		public FileBuffer(String path)
		{
			name = path;
			InStream = new FileStream(path,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
			Length = InStream.Length;
			buf = new byte[BUFSIZE];
		}
		// returns null at EOF
		public byte[] Next()
		{ 
			count = InStream.Read(buf,0,buf.Length);

			// EOF
			if(count <= 0)
			{
				InStream.Close();
				return null;
			}
			// A full read hands back the shared buffer, so the caller must finish with it before
			// the next call overwrites it.
			if(count == buf.Length)
				return buf;

			// create new array if read less than buf size
			byte[] partBuf = new byte[count];
			for(int i=0 ; i<count ; i++)
				partBuf[i] = buf[i];
			
			return partBuf;
		}
		public void Close()
		{
			try
			{
				InStream.Close();
			}
			catch
			{
			}
		}
	}
}
