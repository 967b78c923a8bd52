/*
 * Runs one background worker thread for downloads and one for uploads, and queues transfers onto
 * the two lists those workers drain. Each worker locks its list and waits on it until a transfer
 * can be activated. It then dispatches on the transfer type: plain file or zipped folder for
 * briefcase items, single photo for albums. Progress goes to the transfer object and the status
 * bar, and the result is recorded with Complete or Fail. The Queue methods run on the caller's
 * thread and build TransferDetails. If AddTransfer refuses an item, they ask the user with a
 * dialog whether to force a second copy into the queue. StopThreads asks each list to stop and
 * wait, and each worker then leaves its loop and calls AnnounceStopped.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using ICSharpCode.SharpZipLib.Zip;

namespace elritor
{
    public class TransferThreads
    {
        /// <summary>
        /// A non-null value means InitThreads started the worker and StopThreads has not yet
        /// stopped it; StopThreads tests this to skip a list it already stopped.
        /// </summary>
        private Thread downloadThread;
        private Thread uploadThread;

        /// <summary>
        /// Both lists are read from the main form on every access, and each worker uses its list
        /// both as the queue and as the monitor it waits on.
        /// </summary>
        public TransferList UploadsList
        {
            get { return SymphonyMain.MainForm.UploadsList; }
        }
        public TransferList DownloadsList
        {
            get { return SymphonyMain.MainForm.DownloadsList; }
        }
        /// <summary>
        /// Every read increments the counter, so reading it twice gives two different groups; the
        /// first read returns 1, which keeps 0 free to mean "no group" for
        /// QueueAlbumUpload(srcPath, destPage) and for the groupNum check in DoAlbumUpload.
        /// </summary>
        private int CurGroup
        {
            get
            {
                counter++;
                return counter;
            }
        }
        /// <summary>
        /// Starts at 0 and is changed only by CurGroup.
        /// </summary>
        private int counter = 0;

        /* flags indicating IP of download/upload thread has changed or pause is in effect */
        public SyncBoolean IPChangedFlag = new SyncBoolean();
        private SyncBoolean downloadPaused = new SyncBoolean(false);
        private SyncBoolean uploadPaused = new SyncBoolean(false);

        public TransferThreads()
        {
        }

        /// <summary>
        /// Both threads are background threads, so an open transfer does not keep the process alive
        /// on exit; each runs its Start method until its list reports a stop request.
        /// </summary>
        public void InitThreads()
        {
            downloadThread = new Thread(StartDownload);
            uploadThread = new Thread(StartUpload);
            downloadThread.IsBackground = true;
            uploadThread.IsBackground = true;
            downloadThread.Start();
            uploadThread.Start();
        }

        /// <summary>
        /// Stops both workers with no message and empties both queues.
        /// </summary>
        public void StopThreads()
        {
            StopThreads(null, true);
        }
        /// <summary>
        /// Downloads are stopped before uploads, and msg is passed to RequestStopAndWait. Workers
        /// fail an interrupted transfer with the list's ThreadMessage when that is non-null.
        /// Clearing the thread field makes a second call skip that list, and with clearTransfers
        /// false the queued items stay in the lists.
        /// </summary>
        public void StopThreads(string msg, bool clearTransfers)
        {
            if (downloadThread != null)
            {
                DownloadsList.RequestStopAndWait(msg);
                if (clearTransfers)
                    DownloadsList.ClearTransfers();
                downloadThread = null;
            }

            if (uploadThread != null)
            {
                UploadsList.RequestStopAndWait(msg);
                if (clearTransfers)
                    UploadsList.ClearTransfers();
                uploadThread = null;
            }
        }
        
        /// <summary>
        /// Download worker loop: one transfer per cycle, waiting on the list while nothing can be
        /// activated, and leaving the loop once the list reports a stop request.
        /// </summary>
        public void StartDownload()
        {
            TransferList transList = DownloadsList;
            string verb = "download";
            TransferDetails trans = null;

            while (!transList.WasStopRequested())
            {
                // The lock is required for Monitor.Wait, which releases it while waiting, so
                // queueing code can take the lock and pulse the list.
                lock (transList)
                {
                    // While the IP-changed flag is set the worker waits for one pulse before it
                    // tries to activate anything; a stop request skips that wait.
                    if (IPChangedFlag.GetValue() && !transList.WasStopRequested())
                    {
                        Monitor.Wait(transList);
                    }
                    // This is a loop rather than a single wait because a wake-up can still find
                    // nothing activatable; the assignment to trans happens inside the condition.
                    while (!transList.WasStopRequested() && ((trans = transList.ActivateNextTransfer()) == null))
                    {
                        Monitor.Wait(transList);
                    }
                }
                // This is checked again outside the lock, because a stop may arrive during the
                // wait. A transfer already activated in this cycle is then failed with the stop
                // message rather than run.
                if (transList.WasStopRequested())
                {
                    if (trans != null && transList.ThreadMessage != null)
                        trans.Fail(transList.ThreadMessage);
                    break;
                }
                // Only Briefcase and Album types are handled; any other type is activated and then
                // left as it is.
                if (trans != null)
                {
                    SymphonyMain.MainForm.symphonyStatusBar.StartDownload(trans.displayName);
                    try
                    {
                        if (trans.type == TransferType.Briefcase)
                            DoDownload(trans);
                        else if (trans.type == TransferType.Album)
                            DoAlbumDownload(trans);
                    }
                    catch (Exception e)
                    {
                        trans.Fail("Problems " + verb + "ing:\n" + e.Message);
                    }
                    SymphonyMain.MainForm.symphonyStatusBar.StopDownload();
                }
            }
            // Runs only after the loop ends, and signals the list that the worker is gone.
            transList.AnnounceStopped();
        }

        /// <summary>
        /// Upload twin of StartDownload with the same waiting and stop rules. In addition, a
        /// failure is also written to the debug window.
        /// </summary>
        public void StartUpload()
        {
            TransferList transList = UploadsList;
            string verb = "upload";
            TransferDetails trans = null;

            while (!transList.WasStopRequested())
            {
                lock (transList)
                {
                    if (IPChangedFlag.GetValue() && !transList.WasStopRequested())
                    {
                        Monitor.Wait(transList);
                    }
                    while (!transList.WasStopRequested() && ((trans = transList.ActivateNextTransfer()) == null))
                    {
                        Monitor.Wait(transList);
                    }
                }
                if (transList.WasStopRequested())
                {
                    if (trans != null && transList.ThreadMessage != null)
                        trans.Fail(transList.ThreadMessage);
                    break;
                }
                if (trans != null)
                {
                    SymphonyMain.MainForm.symphonyStatusBar.StartUpload(trans.displayName);
                    try
                    {
                        if (trans.type == TransferType.Briefcase)
                            DoUpload(trans);
                        else if (trans.type == TransferType.Album)
                            DoAlbumUpload(trans);
                    }
                    catch (Exception e)
                    {
                        trans.Fail("Problems " + verb + "ing:\n" + e.Message);
                        SymphonyMain.DebugWindow.AddDebug(e);
                    }
                    SymphonyMain.MainForm.symphonyStatusBar.StopUpload();
                }
            }
            transList.AnnounceStopped();
        }

        /// <summary>
        /// Opens the server stream with BC_Download, which fills dataStream by ref. It stops early
        /// on a failure status or when ContinueFunc refuses, and removes any old file at the
        /// destination. Then it either unzips into a folder or copies the stream to trans.dest in
        /// 4096-byte chunks.
        /// </summary>
        private void DoDownload(TransferDetails trans)
        {
            Stream dataStream = null;
            ConnectionStatus status = SymphonyMain.Connection.BC_Download(trans, ref dataStream);
            string error;
            if (status.Status == ConnectionStatusTypes.StatusFailure)
            {
                // An empty or missing server message is replaced with a generic text, so Fail
                // always gets a readable reason.
                error = status.Message;
                if (error == null || error.Length == 0)
                    error = "Problems downloading file";
                trans.Fail(error);
                return;
            }

            if (SymphonyMain.MainForm.ContinueFunc(status) == false)
            {
                if (IPChangedFlag.GetValue())
                    trans.Fail("IP has changed");
                else
                    trans.Fail("Problems downloading file");
                return;
            }

            // delete if it's there from before
            if (File.Exists(trans.dest))
            {
                FileInfo fileInfo = new FileInfo(trans.dest);
                LocalItem item = new LocalItem(fileInfo, -1);
                item.Delete();
            }

            // UnZipDownload does its own progress and cancel cleanup; Complete and the local
            // refresh happen only when it returns true.
            if (trans.zip)  // a zip file
            {
                if (UnZipDownload(dataStream, trans))
                {
                    trans.Complete();
                    SymphonyMain.MainForm.needLocalRefresh.SetValue(true);
                }
                return;
            }
            // not a zip file

            byte[] buf = new byte[4096];
            // Copy loop: a 10000-byte answer is read as 4096, 4096 and 1808 bytes, and the next
            // read of 0 ends the loop.
            BinaryReader binRead = new BinaryReader(dataStream);
            int count = 0;
            FileStream fileStream = File.OpenWrite(trans.dest);

            trans.StartSend();
            try
            {
                while ((count = binRead.Read(buf, 0, buf.Length)) > 0)
                {
                    // The check comes after a read, so a chunk read at the moment of a stop or
                    // cancel is dropped rather than written.
                    if (DownloadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
                        break;
                    fileStream.Write(buf, 0, count);
                    trans.Send(count);
                    SymphonyMain.MainForm.symphonyStatusBar.UpdateDownloadPercent(trans.GetPercent());
                }
            }
            catch
            {
                // a read or write failure closes both (and the answer) before it is passed on
                binRead.Close();
                fileStream.Close();
                throw;
            }

            // A stopped or cancelled copy closes both streams, ignoring close errors, and deletes
            // the partial file. Fail is called only when the list carries a stop message;
            // otherwise the transfer keeps the Cancelled status it already has.
            if (DownloadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
            {
                try { binRead.Close(); }
                catch { }
                try { fileStream.Close(); }
                catch { }
                FileInfo fileInfo = new FileInfo(trans.dest);
                LocalItem item = new LocalItem(fileInfo, -1);
                item.Delete();
                if (DownloadsList.ThreadMessage != null)
                    trans.Fail(DownloadsList.ThreadMessage);
                return;
            }
            // EndSend runs before the streams close and only on the successful path.
            trans.EndSend();

            // Close errors here are ignored, because the data is already fully written and the
            // transfer is about to be marked complete.
            try { binRead.Close(); }    // this will close the contained stream (dataStream) as well
            catch { }
            try { fileStream.Close(); }
            catch { }

            trans.Complete();
            SymphonyMain.MainForm.needLocalRefresh.SetValue(true);
        }

        /// <summary>
        /// First checks quota for trans.totalSize, then opens the upload request with BC_Upload,
        /// which fills outputStream by ref. It then sends either a zip built from the folder or the
        /// file's bytes. Finally it closes the stream and completes the transfer only when the
        /// final status is StatusOK, queueing the new item for the update queue.
        /// </summary>
        private void DoUpload(TransferDetails trans)
        {
            bool ok = SymphonyMain.CheckEnoughQuota(null, trans.totalSize, false, false);
            if (ok == false)
            {
                trans.Fail("Not enough quota for upload");
                return;
            }

            ConnectionOutputStream outputStream = null;
            ConnectionStatus status = SymphonyMain.Connection.BC_Upload(trans, ref outputStream);

            if (status.Status == ConnectionStatusTypes.StatusFailure)
            {
                string error = status.Message;
                if (error == null || error.Length == 0)
                    error = "Failed uploading file";
                trans.Fail(error);
                return;
            }

            if (SymphonyMain.MainForm.ContinueFunc(status) == false)
            {
                if (IPChangedFlag.GetValue())
                    trans.Fail("IP has changed");
                else
                {
                    // When the server gives no message, the status value itself is put in the
                    // text, so different refusals can still be told apart.
                    String errMsg = status.Message;
                    if (errMsg == null || errMsg.Length == 0)
                        errMsg = "Problems uploading file (" + status.Status.ToString() + ")";
                    trans.Fail(errMsg);
                }
                return;
            }

            // For folders the zip is written straight into the upload stream. A false return means
            // the folder was missing, and the request is cancelled.
            if (trans.zip) // a zip file
            {
                if (!ZipUpload(trans, outputStream))
                {
                    // the request opened for it is given up, which frees its connection
                    try { outputStream.Cancel(); }
                    catch { }
                    return;
                }
            }
            else   // if not a zip file
            {
                // For uploads uniqueId holds the local full path, as QueueUpload passes it as the
                // first TransferDetails argument.
                FileInfo fileInfo = new FileInfo(trans.uniqueId);
                if (!fileInfo.Exists)
                {
                    string error = String.Format("File '{0}' doesn't exist",
                        trans.displayName);
                    trans.Fail(error);
                    try { outputStream.Cancel(); }
                    catch { }
                    return;
                }
                // Zero-length files are refused and the opened request is cancelled, so no empty
                // item is created on the server.
                if (fileInfo.Length == 0)
                {
                    string error = String.Format("Can't upload empty file '{0}'",
                        trans.displayName);
                    trans.Fail(error);
                    try { outputStream.Cancel(); }
                    catch { }
                    return;
                }

                // FileBuffer.Next yields chunks until it returns null at the end of the file.
                FileBuffer fileBuffer = new FileBuffer(trans.uniqueId);

                trans.StartSend();
                byte[] buf;
                while ((buf = fileBuffer.Next()) != null)
                {
                    outputStream.Write(buf, 0, buf.Length);
                    outputStream.Flush();
                    trans.Send(buf.Length);
                    SymphonyMain.MainForm.symphonyStatusBar.UpdateUploadPercent(trans.GetPercent());

                    // The check comes after sending, so the chunk in flight is always written and
                    // counted before a stop or cancel takes effect.
                    if (UploadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
                        break;
                }
                fileBuffer.Close();
            }

            // This covers both the zip and the plain branch, since ZipUpload also stops early on
            // cancel but still returns true.
            if (trans.status == TransferStatus.Cancelled || UploadsList.WasStopRequested())
            {
                try { outputStream.Cancel(); }
                catch { }
                if (UploadsList.ThreadMessage != null)
                    trans.Fail(UploadsList.ThreadMessage);
                return;
            }

            // The server's final answer is only available after Close, so status is read again
            // here.
            outputStream.Close();
            status = outputStream.Status;

            if (status.Status == ConnectionStatusTypes.StatusFailure)
            {
                trans.Fail(status.Message);
                return;
            }
            else if (SymphonyMain.MainForm.ContinueFunc(status) == false)
            {
                trans.Fail("Problems uploading file");
                return;
            }
            // Only StatusOK completes the transfer; a status that passes ContinueFunc but is not
            // OK leaves it neither completed nor failed.
            if (status.Status == ConnectionStatusTypes.StatusOK)
            {
                trans.Complete();

                // A folder upload hands the whole stream to AddTree. A file upload passes the
                // created item and trans.dest, which holds the destination folder id set in
                // QueueUpload.
                if (trans.zip)
                {
                    SymphonyMain.MainForm.updateQueue.AddTree(outputStream);
                }
                else
                {
                    SymphonyMain.MainForm.updateQueue.AddItem(outputStream.bcitem, trans.dest);
                }
            }
        }
        /// <summary>
        /// Zips a folder's contents recursively into s. Entry names are built from relativePath
        /// joined with '/'. For example, file y.jpg in pics/old becomes entry "pics/old/y.jpg". A
        /// trans of null turns off progress and the cancel checks.
        /// </summary>
        private void ZipSubfolder(string path, string relativePath, ZipOutputStream s, TransferDetails trans)
        {
            if (!System.IO.Directory.Exists(path))
                return;

            DirectoryInfo folderInfo = new DirectoryInfo(path);
            FileSystemInfo[] fileInfos = folderInfo.GetFileSystemInfos();
            FileStream fileStream = null;
            int size;
            byte[] buf;
            foreach (FileSystemInfo fileInfo in fileInfos)
            {
                // a cancel or a stop ends the zipping, as it ends a file upload
                if (trans != null && (UploadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled))
                    return;
                // Folders recurse with both the disk path and the entry prefix extended by the
                // folder name; a path that no longer exists returns without adding entries.
                if ((fileInfo.Attributes & FileAttributes.Directory) > 0)
                {
                    ZipSubfolder(path + '/' + fileInfo.Name, relativePath + '/' + fileInfo.Name, s, trans);
                    continue;
                }
                using (fileStream = File.OpenRead(fileInfo.FullName))
                {
                    size = 0;
                    buf = new byte[4096];
                    ZipEntry entry = new ZipEntry(relativePath + '/' + fileInfo.Name);
                    s.PutNextEntry(entry);

                    // The loop writes one last zero-length block and calls Send(0) before the read
                    // of 0 ends it. It also stops after the current block on stop or cancel, which
                    // leaves that entry short.
                    do
                    {
                        size = fileStream.Read(buf, 0, buf.Length);
                        s.Write(buf, 0, size);
                        s.Flush();
                        if (trans != null)
                            trans.Send(size);
                    } while (size > 0 && (trans == null || (!UploadsList.WasStopRequested() && trans.status != TransferStatus.Cancelled)));
                }
            }
        }

        /// <summary>
        /// Zips the local folder trans.uniqueId into the upload stream. Top-level files are named
        /// without the folder's own name, and subfolders use their relative path. It returns false
        /// only when the folder does not exist, after failing the transfer; a stop or cancel still
        /// returns true, and DoUpload's later check cancels the request.
        /// </summary>
        public bool ZipUpload(TransferDetails trans,
                              ConnectionOutputStream uploadStream)
        {
            string path = trans.uniqueId;
            if (!System.IO.Directory.Exists(path))
            {
                trans.Fail(String.Format("Folder '{0}' doesn't exist", trans.displayName));
                return false;
            }
            DirectoryInfo folderInfo = new DirectoryInfo(path);
            FileSystemInfo[] fileInfos = folderInfo.GetFileSystemInfos();
            // Level 9 is SharpZipLib's strongest compression.
            ZipOutputStream s = new ZipOutputStream(uploadStream.OutputStream);
            s.SetLevel(9);
            FileStream fileStream = null;
            trans.StartSend();
            foreach (FileSystemInfo fileInfo in fileInfos)
            {
                // a cancel or a stop ends the zipping; DoUpload then cancels the upload
                if (UploadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
                    break;
                if ((fileInfo.Attributes & FileAttributes.Directory) > 0)
                {
                    ZipSubfolder(path + '/' + fileInfo.Name, fileInfo.Name, s, trans);
                    continue;
                }
                using (fileStream = File.OpenRead(fileInfo.FullName))
                {
                    int size = 0;
                    byte[] buf = new byte[4096];
                    ZipEntry entry = new ZipEntry(fileInfo.Name);
                    s.PutNextEntry(entry);
                    do
                    {
                        size = fileStream.Read(buf, 0, buf.Length);
                        s.Write(buf, 0, size);
                        s.Flush();
                        trans.Send(size);
                        SymphonyMain.MainForm.symphonyStatusBar.UpdateUploadPercent(trans.GetPercent());
                    } while (size > 0 && !UploadsList.WasStopRequested() && trans.status != TransferStatus.Cancelled);
                }
            }
            trans.EndSend();
            // Finish writes the zip's central directory without closing the underlying stream, so
            // DoUpload can still Close or Cancel outputStream itself.
            s.Finish();
            return true;
        }

        /// <summary>
        /// Unpacks the zip answer into the folder trans.dest entry by entry, skipping any entry
        /// whose path would land outside that folder. It returns false after a stop or cancel, once
        /// it has deleted the local result. Otherwise it returns true after EndSend and leaves
        /// Complete to the caller.
        /// </summary>
        public bool UnZipDownload(Stream zippedStream, TransferDetails trans)
        {
            ZipInputStream z = new ZipInputStream(zippedStream);
            ZipEntry entry = null;
            string dir = null;
            string file = null;
            string top = trans.dest;
            trans.StartSend();
            try
            {
                // The first entry is read before the target folder is created, so a stream that is
                // not a valid zip throws before anything is made on disk.
                entry = z.GetNextEntry();
                Directory.CreateDirectory(top);
                bool first = true;
                while (entry != null)
                {
                    if (DownloadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
                        break;

                    // Entry names map under top with backslashes. With top C:\dl\Photos, entry
                    // "trip/a.jpg" gives dir C:\dl\Photos\trip and file a.jpg.
                    dir = top + '\\' + Path.GetDirectoryName(entry.Name);
                    file = Path.GetFileName(entry.Name);
                    // Entries that escape top are skipped. For example, "../x.txt" gives dir
                    // C:\dl\Photos\.., which resolves to C:\dl and is outside. Skipping also
                    // clears the first flag.
                    if (!IsInsideFolder(top, dir) || !IsInsideFolder(top, dir + '\\' + file))
                    {
                        first = false;
                        entry = z.GetNextEntry();
                        continue;
                    }
                    // Directories are created for every entry except the first; for the first
                    // entry only top, made above, exists.
                    if (!first)
                        Directory.CreateDirectory(dir);
                    else
                        first = false;
                    // A pure directory entry such as "trip/" has an empty file name, so only its
                    // folder is created.
                    if (file != String.Empty)
                    {
                        using (FileStream fileout = File.Create(dir + '\\' + file))
                        {
                            int size = 4096;
                            byte[] buf = new byte[4096];
                            while (size > 0)
                            {
                                if (DownloadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
                                    break;

                                // A read of 0 or less marks the end of this entry's data, and the
                                // loop stops without writing.
                                size = z.Read(buf, 0, buf.Length);
                                if (size <= 0)
                                    break;
                                fileout.Write(buf, 0, size);
                                trans.Send(size);
                                SymphonyMain.MainForm.symphonyStatusBar.UpdateDownloadPercent(trans.GetPercent());
                            }
                        }
                    }
                    entry = z.GetNextEntry();
                }
            }
            finally
            {
                // Closing z in finally also closes zippedStream, since SharpZipLib streams own
                // their base stream by default, so the server stream is released on errors too.
                z.Close();
            }
            
            if (trans.status == TransferStatus.Cancelled || DownloadsList.WasStopRequested())
            {
                // Cleanup after a stop or cancel deletes the folder named by displayName under
                // top, and fails the transfer only when the list carries a stop message.
                DirectoryInfo dirInfo = new DirectoryInfo(top + '\\' + trans.displayName);
                LocalItem item = new LocalItem(dirInfo, -1);
                item.Delete();
                if (DownloadsList.ThreadMessage != null)
                    trans.Fail(DownloadsList.ThreadMessage);
                return false;
            }
            trans.EndSend();
            return true;
        }

        /// <summary>
        /// Both paths are made absolute and trimmed of trailing separators, then compared without
        /// case. Appending a separator to root before the prefix test keeps C:\dlx from matching
        /// root C:\dl, while C:\dl\a matches and C:\dl itself counts as inside.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds a briefcase download from a server item. It returns false when the user declines
        /// the overwrite check or declines the duplicate prompt.
        /// </summary>
        public bool QueueDownload(BCItem item, string itemDirId, string destPath)
        {
            string id = item._id;
            string modDate = item._modDate;
            string name = item._name;
            bool folder = (item._itemType == BCItemType.BCFolderType);
            long size = item._size;
            string fullPath;
            if (folder)
            {
                fullPath = destPath;
                // For a folder the destination starts as destPath; both overwrite checks take
                // fullPath by ref and may replace it with the path to use.
                if (SymphonyMain.CheckDirectoryOverwrite(ref fullPath, name) == false)
                    return false;
            }
            else
            {
                fullPath = destPath + '\\' + name;
                if (SymphonyMain.CheckFileOverwrite(ref fullPath, name) == false)
                    return false;
            }

            // Files get the mod date in their key: folder id 7, item 42 and date D give "7:42:D".
            // Folders use only "7:42", so a changed file yields a different key from its older
            // version.
            string uniqueId = itemDirId + ":" + id;
            if (!folder)
                uniqueId += ":" + modDate;
            TransferDetails trans = new TransferDetails(uniqueId, name, fullPath, size, folder, TransferType.Briefcase);
            trans.Tag = item;

            // A false result from AddTransfer is treated as "already queued", and only an explicit
            // Yes forces a second copy.
            if (DownloadsList.AddTransfer(trans) == false)
            {
                string type = folder ? "directory" : "file";
                string warning = "The " + type
                               + " '" + name + "' is already in the download queue"
                               + ", and is either waiting to be downloaded"
                               + " or currently downloading.\nDo you want to download it to '"
                               + destPath + "' as well?";
                DialogResult result = MessageBox.Show(warning,
                    "Download confirmation", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                    return DownloadsList.ForceAddTransfer(trans);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Queues a local file or folder for upload to destFolderId. It refreshes the item first so
        /// its type and size are current. Any exception, including one from the dialogs, returns
        /// false without queueing.
        /// </summary>
        public bool QueueUpload(LocalItem item,
                                string destFolderId, string destFolderName, bool multiFile)
        {
                string path = null;
                string name = null;
                try
                {
                    item.Refresh();

                    bool folder = (item._itemType == LocalItemType.LocalFolderType);
                    if (folder)
                    {
                        path = item._dirInfo.FullName;
                        name = item._dirInfo.Name;
                    }
                    else
                    {
                        path = item._fileInfo.FullName;
                        name = item._fileInfo.Name;
                    }
                    
                    // Argument order differs from downloads: the local path is uniqueId and the
                    // destination folder id is dest, which DoUpload and ZipUpload read back.
                    TransferDetails trans = new TransferDetails(path, name, destFolderId,
                        LocalItem.GetLocalItemsTotalSize(new LocalItem[] { item }), folder, TransferType.Briefcase);
                    // Only single files get the server overwrite prompt; folders go straight to
                    // the queue.
                    if (!folder && !SymphonyMain.MainForm.AskBCOverwrite(trans, multiFile))
                        return false;
                    if (UploadsList.AddTransfer(trans) == false)
                    {
                        string type = folder ? "directory" : "file";
                        string warning = "The " + type
                                       + " '" + name + "' is already in the upload queue"
                                       + ", and is either waiting to be uploaded"
                                       + " or currently uploading.\nDo you want to upload it to '"
                                       + destFolderName + "' as well?";
                        DialogResult result = MessageBox.Show(warning,
                            "Upload confirmation", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                            return UploadsList.ForceAddTransfer(trans);
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
                return true;
        }

        /// <summary>
        /// Queues one album photo for download under destDir. Its key is "album/page/photo", for
        /// example "3/1/9".
        /// </summary>
        public bool QueueAlbumDownload(AlbumPhoto photo, string destDir)
        {
            AlbumPage page = photo.Parent;
            AlbumData album = page.Parent;
            string id = string.Format("{0}/{1}/{2}", album.id, page.id, photo.id);
            string name = photo.fileName;
            string fullPath = destDir + '\\' + photo.fileName;

            long size = photo.fileSize;

            bool folder = false;

            if (SymphonyMain.CheckFileOverwrite(ref fullPath, name) == false)
                return false;

            TransferDetails trans = new TransferDetails(id, name, fullPath, size, folder, TransferType.Album);
            trans.Tag = photo;

            if (DownloadsList.AddTransfer(trans) == false)
            {
                string type = folder ? "directory" : "file";
                string warning = "The " + type
                               + " '" + name + "' is already in the download queue"
                               + ", and is either waiting to be downloaded"
                               + " or currently downloading.\nDo you want to download it to '"
                               + destDir + "' as well?";
                DialogResult result = MessageBox.Show(warning,
                    "Download confirmation", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                    return DownloadsList.ForceAddTransfer(trans);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Takes a single group number for the whole batch, so every file in srcs shares it.
        /// afterId is "*" when first is set, the id of afterPhoto otherwise, or null when there is
        /// no photo.
        /// </summary>
        public void QueueAlbumGroupUpload(string[] srcs, AlbumPage destPage, AlbumPhoto afterPhoto, bool first)
        {
            int group = CurGroup;
            string afterId = null;
            if (first)
                afterId = "*";
            else if (afterPhoto != null)
                afterId = afterPhoto.id;
            foreach (string src in srcs)
            {
                // Goes through the shared SymphonyMain.TransferThreads instance rather than this
                // one.
                SymphonyMain.TransferThreads.QueueAlbumUpload(src, destPage, group, afterId);
            }
        }
        /// <summary>
        /// Ungrouped upload: group 0 and no anchor, so DoAlbumUpload skips SetGroupAfter.
        /// </summary>
        public bool QueueAlbumUpload(string srcPath, AlbumPage destPage)
        {
            return QueueAlbumUpload(srcPath, destPage, 0, null);
        }
        /// <summary>
        /// The destination key joins owner, album and page with '&amp;'. FileInfo.Length throws for
        /// a missing file, and that path returns false through the catch.
        /// </summary>
        private bool QueueAlbumUpload(string srcPath, AlbumPage destPage, int group, string after)
        {
            try
            {
                AlbumData album = destPage.Parent;
                string destPageId = album.Owner + "&" + album.id + "&" + destPage.id;
                string fileName = Path.GetFileName(srcPath);

                FileInfo fileInfo = new FileInfo(srcPath);

                bool folder = false;
                TransferDetails trans = new TransferDetails(srcPath, fileName, destPageId,
                    fileInfo.Length, folder, TransferType.Album);
                trans.groupNum = group;
                trans.after = after;
                trans.Tag = destPage;
                SymphonyMain.DebugWindow.AddDebug("group " + trans.groupNum.ToString());
                if (UploadsList.AddTransfer(trans) == false)
                {
                    string type = folder ? "directory" : "file";
                    string warning = "The " + type
                                   + " '" + fileName + "' is already in the upload queue"
                                   + ", and is either waiting to be uploaded"
                                   + " or currently uploading.\nDo you want to upload it to '"
                                   + destPage.Title + "' as well?";
                    DialogResult result = MessageBox.Show(warning,
                        "Upload confirmation", MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                        return UploadsList.ForceAddTransfer(trans);
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same flow as the plain branch of DoDownload, with the stream taken from
        /// Album_GetImageStream at the Normal size. It has the same stale-file removal, chunk
        /// checks and partial-file deletion on stop or cancel.
        /// </summary>
        private void DoAlbumDownload(TransferDetails trans)
        {
            Stream dataStream = null;
            int byteCount;
            AlbumPhoto photo = (AlbumPhoto)trans.Tag;
            ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_GetImageStream(photo,
                AlbumPhotoSize.Normal, out dataStream, out byteCount);
            string error;
            if (status.Status == ConnectionStatusTypes.StatusFailure)
            {
                error = status.Message;
                if (error == null || error.Length == 0)
                    error = "Problems downloading photo";
                trans.Fail(error);
                return;
            }

            if (SymphonyMain.MainForm.ContinueFunc(status) == false)
            {
                if (IPChangedFlag.GetValue())
                    trans.Fail("IP has changed");
                else
                    trans.Fail("Problems downloading photo");
                return;
            }

            // delete if it's there from before
            if (File.Exists(trans.dest))
            {
                FileInfo fileInfo = new FileInfo(trans.dest);
                LocalItem item = new LocalItem(fileInfo, -1);
                item.Delete();
            }


            byte[] buf = new byte[4096];
            BinaryReader binRead = new BinaryReader(dataStream);
            int count = 0;
            FileStream fileStream = File.OpenWrite(trans.dest);

            trans.StartSend();
            try
            {
                while ((count = binRead.Read(buf, 0, buf.Length)) > 0)
                {
                    if (DownloadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
                        break;
                    fileStream.Write(buf, 0, count);
                    trans.Send(count);
                    SymphonyMain.MainForm.symphonyStatusBar.UpdateDownloadPercent(trans.GetPercent());
                }
            }
            catch
            {
                // a read or write failure closes both (and the answer) before it is passed on
                binRead.Close();
                fileStream.Close();
                throw;
            }

            if (DownloadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
            {
                try { binRead.Close(); }
                catch { }
                try { fileStream.Close(); }
                catch { }
                FileInfo fileInfo = new FileInfo(trans.dest);
                LocalItem item = new LocalItem(fileInfo, -1);
                item.Delete();
                if (DownloadsList.ThreadMessage != null)
                    trans.Fail(DownloadsList.ThreadMessage);
                return;
            }
            trans.EndSend();

            try { binRead.Close(); }    // this will close the contained stream (dataStream) as well
            catch { }
            try { fileStream.Close(); }
            catch { }

            trans.Complete();
            SymphonyMain.MainForm.needLocalRefresh.SetValue(true);
        }

        /// <summary>
        /// Same shape as DoUpload's file branch, but with no quota check and Album_UploadPic
        /// opening the request. On StatusOK, a grouped upload records the new photo's Id with
        /// SetGroupAfter for its group.
        /// </summary>
        private void DoAlbumUpload(TransferDetails trans)
        {
            ConnectionOutputStream outputStream = null;
            ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_UploadPic(trans, ref outputStream);

            if (status.Status == ConnectionStatusTypes.StatusFailure)
            {
                string error = status.Message;
                if (error == null || error.Length == 0)
                    error = "Problems uploading file";
                trans.Fail(error);
                return;
            }

            if (SymphonyMain.MainForm.ContinueFunc(status) == false)
            {
                if (IPChangedFlag.GetValue())
                    trans.Fail("IP has changed");
                else
                    trans.Fail("Problems uploading file");
                return;
            }

            FileInfo fileInfo = new FileInfo(trans.uniqueId);
            if (!fileInfo.Exists)
            {
                string error = String.Format("File '{0}' doesn't exist",
                    trans.displayName);
                trans.Fail(error);
                try { outputStream.Cancel(); }
                catch { }
                return;
            }
            if (fileInfo.Length == 0)
            {
                string error = String.Format("Can't upload empty file '{0}'",
                    trans.displayName);
                trans.Fail(error);
                try { outputStream.Cancel(); }
                catch { }
                return;
            }

            FileBuffer fileBuffer = new FileBuffer(trans.uniqueId);

            trans.StartSend();
            byte[] buf;
            while ((buf = fileBuffer.Next()) != null)
            {
                // Unlike DoUpload, the check comes before sending, so no chunk is written once a
                // stop or cancel is seen.
                if (UploadsList.WasStopRequested() || trans.status == TransferStatus.Cancelled)
                    break;
                outputStream.Write(buf, 0, buf.Length);
                outputStream.Flush();
                trans.Send(buf.Length);
                SymphonyMain.MainForm.symphonyStatusBar.UpdateUploadPercent(trans.GetPercent());
            }
            fileBuffer.Close();

            if (trans.status == TransferStatus.Cancelled || UploadsList.WasStopRequested())
            {
                try { outputStream.Cancel(); }
                catch { }
                if (UploadsList.ThreadMessage != null)
                    trans.Fail(UploadsList.ThreadMessage);
                return;
            }

            outputStream.Close();
            status = outputStream.Status;

            if (status.Status == ConnectionStatusTypes.StatusFailure)
            {
                trans.Fail(status.Message);
                return;
            }
            else if (SymphonyMain.MainForm.ContinueFunc(status) == false)
            {
                trans.Fail("Problems uploading file");
                return;
            }
            if (status.Status == ConnectionStatusTypes.StatusOK)
            {
                trans.Complete();
                // Group 0 means ungrouped and is skipped; grouped uploads pass the server id of
                // the photo just made to SetGroupAfter.
                if (trans.groupNum != 0)
                    this.UploadsList.SetGroupAfter(trans.groupNum, outputStream.Id);
            }
        }
    }
}
