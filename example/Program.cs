/*
 * Shows a ListViewCtrl in a window titled with its row count and adds a video row and an audio
 * row. A one-second DispatcherTimer then steps the video row, found by its Guid, through progress,
 * ETA, conversion and completion.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using ListViewContainer;
using YoutubeCore;

namespace Example
{
    /// <summary>
    /// Hosts ListViewCtrl as a downloader would: a video row and an audio row, and the video row
    /// stepped through its download and conversion by a timer. WPF runs on Windows only.
    /// </summary>
    public class Program
    {
        [STAThread]
        public static void Main()
        {
            ListViewCtrl list = new ListViewCtrl();
            Window window = new Window() { Content = list, Width = 640, Height = 240 };

            Action showCount = () => window.Title = string.Format("{0} downloads", list.GetCount());
            // Subscribed before the Add calls, so rows added below also retitle the window.
            list.OnItemAdd += item => showCount();
            list.OnItemRemove += guid => showCount();

            list.Add("clip", ".mp4", "-", "-", new VideoInfo() { Resolution = 720 }, null);
            Guid video = list.GetItem(0).Guid;
            // 52428800 is 50 × 1024 × 1024.
            list.UpdateSize(video, 52428800);

            list.Add("clip", ".mp3", "-", "-", new VideoInfo() { Duration = 240 }, null, 192);
            list.UpdateSize(list.GetItem(0).Guid, 0);

            int progress = 0;
            DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (sender, e) =>
            {
                if (progress < 100)
                {
                    // Twenty ticks of 5 reach 100, so (100 - progress) / 5 is exactly the number
                    // of ticks left: 13 at 35, 0 at 100.
                    progress += 5;
                    list.UpdateProgress(video, progress);
                    list.UpdateETA(video, (100 - progress) / 5);
                    if (progress == 100) list.ConversionProcess(video, "Converting...");
                }
                else
                {
                    // Reached one tick after progress hits 100; stopping the timer first keeps
                    // this branch from running again.
                    timer.Stop();
                    list.ConversionCompleted(video, "Done");
                    list.UpdateVisiblityButton(video, Visibility.Hidden);
                }
            };
            timer.Start();

            new Application().Run(window);
        }
    }
}
