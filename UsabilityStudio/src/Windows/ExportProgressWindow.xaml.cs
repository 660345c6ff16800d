/*
 * Runs one of two background jobs behind a progress window, chosen by the mode given to the
 * constructor. In copy mode, Window_Loaded adds up the sizes of the source session folder's files
 * and of one subfolder's files, then a BackgroundWorker copies them in chunks into the target
 * session folder and reports a percentage to the progress bar. In finish mode, a worker uses the
 * info stored by SetFinishingSession to extract audio, move recordings to the session's paths and
 * save preview frames. When either worker completes, the window shows any error and closes.
 */
#pragma warning disable 1591

namespace UsabilityStudio.Windows {
    using System;
    using System.Windows;
    using UsabilityStudio.Data_Classes;
    using System.ComponentModel;
    using UsabilityStudio.ServiceClasses;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Collections.Generic;
    using SketchmanStudio;
    using static SketchmanStudio.AppFolders;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public partial class ExportProgressWindow : Window {
        /// <summary>
        /// The mode is stored here and read only when the window loads, so SourceSession and
        /// TargetSession, or the finishing info, can still be set after construction.
        /// </summary>
        public ExportProgressWindow(ExportStep mode) {
            this.InitializeComponent();
            Mode = mode;
        }

        /// <summary>
        /// Holds the info from SetFinishingSession and is handed to the finish worker, so it must
        /// be set before the window loads in finish mode.
        /// </summary>
        FinishingSessionInfo sessionArg = null;
        public Session SourceSession = null;
        public Session TargetSession = null;
        public ExportStep Mode = ExportStep.None;

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (Mode == ExportStep.None) {
                this.Close();
            }

            if (Mode == ExportStep.Copy) {
                ExportProgress.IsIndeterminate = false;

                CopyJob dataToTransfer = new CopyJob();
                dataToTransfer.TargetFolder = ProjectRepository.SessionFolderPath(TargetSession);
                dataToTransfer.SourceFolder = ProjectRepository.SessionFolderPath(SourceSession);
                // The target folder and its subfolder must exist before the worker opens
                // destination files there, because resultFile only swaps the folder prefix. The
                // source subfolder must exist before its files are listed below.
                EnsureDirectory(dataToTransfer.TargetFolder);
                EnsureDirectory(dataToTransfer.TargetFolder + StringTable.__ds("5MwfJZVLxpQ="));
                EnsureDirectory(dataToTransfer.SourceFolder + StringTable.__ds("5MwfJZVLxpQ="));

                // Top-level files are listed first and subfolder files are appended after them, so
                // TotalBytes covers exactly the files the worker will copy.
                dataToTransfer.Files = Directory.EnumerateFiles(dataToTransfer.SourceFolder).ToList();
                foreach (String file in dataToTransfer.Files) {
                    using (FileStream sourceStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                        dataToTransfer.TotalBytes += sourceStream.Length;
                        sourceStream.Close();
                    }
                }
                // ToArray takes a snapshot of the file names before the loop starts.
                foreach (String file in Directory.EnumerateFiles(dataToTransfer.SourceFolder + StringTable.__ds("5MwfJZVLxpQ=")).ToArray()) {
                    dataToTransfer.Files.Add(file);
                    using (FileStream sourceStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                        dataToTransfer.TotalBytes += sourceStream.Length;
                        sourceStream.Close();
                    }
                }


                // The bar runs from 0 to 100 because the worker reports whole percentages rather
                // than bytes.
                ExportProgress.Minimum = 0;
                ExportProgress.Maximum = 100;
                ExportProgress.Value = 0;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += this.CopyWorker_DoWork;
                worker.ProgressChanged += this.Backgroundworker_ProgressChanged;
                worker.RunWorkerCompleted += this.CopyWorker_RunWorkerCompleted;
                worker.WorkerReportsProgress = true;
                worker.RunWorkerAsync(dataToTransfer);
            }
            if (Mode == ExportStep.Finish) {
                // Finish mode reports no progress and attaches no ProgressChanged handler, so the
                // bar only shows that work is going on.
                ExportProgress.IsIndeterminate = true;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += this.FinishWorker_DoWork;
                worker.RunWorkerCompleted += this.FinishWorker_RunWorkerCompleted;

                worker.WorkerReportsProgress = true;
                worker.RunWorkerAsync(sessionArg);
            }
        }

        /// <summary>
        /// Call this before the window is shown in finish mode, because the worker reads these
        /// values as soon as the window loads.
        /// </summary>
        public void SetFinishingSession(Session session, String basePath, String videoPath) {
            sessionArg = new FinishingSessionInfo();
            sessionArg.Session = session;
            sessionArg.BasePath = basePath;
            sessionArg.VideoPath = videoPath;
        }

        private void FinishWorker_DoWork(object sender, DoWorkEventArgs e) {
            FinishingSessionInfo data = e.Argument as FinishingSessionInfo;
            Session session = data.Session;

            // Each of the two AVI files under BasePath has its audio written to a WAV file, the
            // WAV file is moved to the session's recording path and the AVI file is deleted.
            ImageHelper.ExtractAudio(data.BasePath + "am.avi", data.BasePath + "am.wav");
            MoveFile(data.BasePath + "am.wav", session.objectiveVoiceRecFn);
            DeleteFile(data.BasePath + "am.avi");

            ImageHelper.ExtractAudio(data.BasePath + "as.avi", data.BasePath + "as.wav");
            MoveFile(data.BasePath + "as.wav", session.assigmentVoiceRecFn);
            DeleteFile(data.BasePath + "as.avi");

            // A preview frame is saved only when the move reports success, so a failed move leaves
            // the preview fields unchanged.
            if (MoveFile(data.VideoPath, session.objectiveScreenPath)) {
                // The offset 15 takes the 15th frame after FirstFrame.
                SavePreviewFrame(session.objectiveScreenPath, 15, session.objectiveScreenPreview);
                session.previewScreen = session.objectiveScreenPreview;
            }
            if (MoveFile(data.BasePath, session.assigmentScreenPath)) {
                SavePreviewFrame(session.assigmentScreenPath, 15, session.assigmentScreenPreview);
                session.previewCamera = session.assigmentScreenPreview;
            }

        }

        /// <summary>
        /// Carries the copy plan from Window_Loaded to the copy worker, and the worker also writes
        /// the latest percentage into it.
        /// </summary>
        public class CopyJob {
            public int Percent { get; set; }
            /// <summary>
            /// Kept as a double so that the percentage calculation uses floating-point division.
            /// </summary>
            public double TotalBytes { get; set; }
            public String TargetFolder { get; set; }
            public String SourceFolder { get; set; }
            public List<String> Files { get; set; }
        }

        public class FinishingSessionInfo {
            public Session Session { get; set; }
            public String BasePath { get; set; }
            public String VideoPath { get; set; }
        }

        /// <summary>
        /// None closes the window at once, Copy runs the folder copy and Finish runs the finishing
        /// steps.
        /// </summary>
        public enum ExportStep {
            None = 0,
            Copy = 1,
            Finish = 2,
        }

        /// <summary>
        /// Unlike the copy path, this does not set DialogResult.
        /// </summary>
        private void FinishWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) MessageBox.Show(e.Error.Message, Properties.Resources.AppName);
            this.Close();
        }

        /// <summary>
        /// Does nothing if the video is missing; otherwise it reads the frame at FirstFrame plus
        /// frameOffset and saves it as a PNG at resultPath.
        /// </summary>
        void SavePreviewFrame(String inPath, int frameOffset, String resultPath) {
            if (File.Exists(inPath)) {
                AviFile extracting = new AviFile();
                var data = extracting.extractFrameBegin(inPath);
                var frame = extracting.extractFrame(data.FirstFrame + frameOffset, data);
                extracting.extractFrameEnd(data);
                // Any existing preview is removed before the new frame is saved to the same path.
                DeleteFile(resultPath);
                frame.Save(resultPath, ImageFormat.Png);
                frame.Dispose();
                extracting.closeFile();
            }
        }

        private void CopyWorker_DoWork(object sender, DoWorkEventArgs e) {
            CopyJob data = (CopyJob)e.Argument;
            BackgroundWorker worker = (BackgroundWorker)sender;

            // The 10,000,000-byte buffer sets the chunk size, so progress is reported once per
            // chunk.
            byte[] buffer = new byte[10 * 1000 * 1000];
            double copiedBytes = 0;
            foreach (String dataFile in data.Files) {
                using (FileStream sourceStream = new FileStream(dataFile, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    // The destination path is the source path with every occurrence of the source
                    // folder string replaced by the target folder.
                    String resultFile = dataFile.Replace(data.SourceFolder, data.TargetFolder);
                    // FileMode.Create overwrites any file already at the destination.
                    using (FileStream destStream = new FileStream(resultFile, FileMode.Create)) {
                        int length = sourceStream.Read(buffer, 0, buffer.Length);
                        while (0 < length) {
                            destStream.Write(buffer, 0, length);
                            copiedBytes += length;
                            // For example, with TotalBytes at 50,000,000, the first full
                            // 10,000,000-byte chunk gives 20 percent. The division runs only after
                            // a read returns more than zero bytes.
                            data.Percent = (int)((copiedBytes * 100) / data.TotalBytes);
                            worker.ReportProgress(data.Percent);
                            length = sourceStream.Read(buffer, 0, buffer.Length);
                        }
                    }
                    sourceStream.Close();
                }
            }
        }
        /// <summary>
        /// BackgroundWorker raises this event on the thread that started the worker, so the
        /// progress bar can be updated here directly.
        /// </summary>
        private void Backgroundworker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            ExportProgress.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// The window closes when the worker ends. A failed copy is shown and, while the window is
        /// still open as a dialog, gives a false DialogResult.
        /// </summary>
        private void CopyWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) MessageBox.Show(e.Error.Message, Properties.Resources.AppName);
            if (IsVisible) this.DialogResult = e.Error == null;
            this.Close();
        }
    }
}
