/*
 * Static file helpers for a Unity app: they pick a platform base path, list and delete files, hash
 * bytes with SHA-256 to lowercase hex, create the app data folder, and write a byte array to disk
 * as a coroutine. WriteToBytes copies the data in one-megabyte chunks and yields a frame after
 * each. It reports progress as a fraction through one callback and the outcome as a WRITE_STATE
 * through another.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using UnityEngine;

namespace GameLib
{
	public class FileHelper
	{
		public enum WRITE_STATE
		{
			COMPLETE,
			STORAGE_INSUFFICIENT,
			STORAGE_AUTHORITY_LACK,
			STORAGE_EXCEPTION
		}

		public static string GetPlatformPath()
		{
			// In the editor the process working directory is returned, with backslashes turned
			// into forward slashes.
			if (Application.isEditor)
				return Environment.CurrentDirectory.Replace("\\", "/");
			
			if (Application.isMobilePlatform)
				return Application.streamingAssetsPath;
			
			if (Application.isConsolePlatform)
				return Application.streamingAssetsPath;
			
			return string.Format("file://{0}", Application.streamingAssetsPath);			
		}
			
		public static string AppAllocatePath(string pAttachLastStr = null)
		{
			string __strPath = string.Empty;
			RuntimePlatform __platform = Application.platform;
			
			switch (__platform)
			{
			case RuntimePlatform.IPhonePlayer:
				__strPath = Application.persistentDataPath;
				break;
				
			case RuntimePlatform.Android:
				__strPath = Application.persistentDataPath;
				break;

			default:
				__strPath = Application.dataPath;
				break;
			}
			
			// A null suffix returns the base path unchanged; otherwise Path.Combine joins it, so a
			// rooted suffix replaces the base.
			if(pAttachLastStr == null)
				return __strPath;
			else
				return Path.Combine(__strPath, pAttachLastStr);
		}


		public static string AppGalleryPath(string pCombinePath)
		{
			return AppAllocatePath(pCombinePath);
		}

		public static List<FileInfo> GetFiles(string pDirPaths)
		{
			if(string.IsNullOrEmpty(pDirPaths))
				return new List<FileInfo>();
			
			DirectoryInfo __dicInfo = new DirectoryInfo(pDirPaths);
			FileInfo[] __files = __dicInfo.GetFiles();
			if(__files == null || __files.Length == 0)
				return new List<FileInfo>(); 			
			
			return new List<FileInfo>(__files);
		}

		public static void RemoveFile(string pFilePath)
		{
			if(File.Exists(pFilePath))
				File.Delete(pFilePath);			
		}

		public static string SHA256(byte[] data)
		{
			SHA256Managed __genKey = new SHA256Managed();
			byte[] __hash = __genKey.ComputeHash(data);	
			
			return FileHelper.GetBytesToString(__hash);			
		}
		
		public static string GetBytesToString(byte[] value)
		{
			SoapHexBinary __binary = new SoapHexBinary(value);
			// SoapHexBinary writes each byte as two hex digits, so a SHA-256 hash becomes a
			// 64-character lowercase string.
			return __binary.ToString().ToLower();			
		}

		public static void AppAllocateFileDirCreate()
		{
			String __pathInfo = FileHelper.AppAllocatePath();
				
			if(string.IsNullOrEmpty(__pathInfo))
				return;
					   
			DirectoryInfo __dicInfo = new DirectoryInfo(__pathInfo);
			if(__dicInfo.Exists)
				return;
			
			// An IOException while creating the folder is ignored, so a caller can still find the
			// folder missing afterwards.
			try
			{
				__dicInfo.Create();
			}
			catch(IOException)
			{
			}
		}

		public static IEnumerator WriteToBytes(string pSavePath, string pSaveName, byte[] pBytes, Action<float> pProgressCallback = null, Action<WRITE_STATE> pResultCallback = null)
		{
			// Null or empty input is reported as STORAGE_EXCEPTION, and no file is opened.
			if(pBytes == null || pBytes.Length == 0)
			{
				if(pResultCallback != null)
					pResultCallback(WRITE_STATE.STORAGE_EXCEPTION);	
				
				yield break;
			}
			
			string __fullPath  = pSavePath + "/" + pSaveName;
			FileStream __openedStream;
			try
			{
				__openedStream = new FileStream(__fullPath, FileMode.Create, FileAccess.Write);
			}
			catch(UnauthorizedAccessException )
			{
				if(pResultCallback != null)
					pResultCallback(WRITE_STATE.STORAGE_AUTHORITY_LACK);	
				
				yield break;
			}
			catch(Exception )
			{
				if(pResultCallback != null)
					pResultCallback(WRITE_STATE.STORAGE_EXCEPTION);	
				
				yield break;
			}
			using (FileStream fileStream = __openedStream)
			{
				using (MemoryStream memoryStream = new MemoryStream(pBytes))
				{
					int __bytesWritten = 0;
					int __bytesRead;
					byte[] __dataBuffer = new byte[1024 * 1024];			
					float __fPer = 0;
					
					while (true)
					{
						try
						{
							__bytesRead = memoryStream.Read(__dataBuffer, 0, __dataBuffer.Length);   //从输入数据流读取

							if (__bytesRead == 0)
								break;
							
							fileStream.Write(__dataBuffer, 0, __bytesRead);   //往输出数据流中写入内容
						}
						catch(IOException )
						{
							if(pResultCallback != null)
								pResultCallback(WRITE_STATE.STORAGE_INSUFFICIENT);	
							
							yield break;
						}
						catch(Exception )
						{
							if(pResultCallback != null)
								pResultCallback(WRITE_STATE.STORAGE_AUTHORITY_LACK);	
							
							yield break;
						}

						__bytesWritten += __bytesRead;

						// For 2.5 MB of data the callback gets 0.4, 0.8, then 1.0 across three
						// chunks.
						__fPer = (float)__bytesWritten / (float)pBytes.Length;
					
						if(pProgressCallback != null)
							pProgressCallback(__fPer);

						yield return 0;
					}
				}
			}

			// COMPLETE is sent only after the loop ends and both streams are closed.
			if(pResultCallback != null)
				pResultCallback(WRITE_STATE.COMPLETE);	
		}
	}
}
