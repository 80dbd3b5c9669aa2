/*
 * Shows download jobs as ItemData rows, newest first, and lets callers update a row by its Guid.
 * Each update method finds the row with FindItem and changes its ItemData fields at once on the
 * calling thread. It then queues an action on the list's Dispatcher that assigns a placeholder
 * object to the row's slot and then the item again, so the row is shown again with the new values.
 * Adding a row raises OnItemAdd, and clicking a row's close rectangle removes it and raises
 * OnItemRemove with its Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using YoutubeCore;
using System.Windows.Controls;

namespace ListViewContainer
{
    public partial class ListViewCtrl : UserControl
    {
        /// <summary>
        /// Raised after a row is removed through its close rectangle, with that row's Guid.
        /// </summary>
        public delegate void OnItemRemoveDelegate(Guid guid);
        private OnItemRemoveDelegate _OnItemRemove;
        public event OnItemRemoveDelegate OnItemRemove
        {
            add { _OnItemRemove += value; }
            remove { _OnItemRemove -= value; }
        }

        /// <summary>
        /// Raised right after Add has inserted the new row, with that ItemData.
        /// </summary>
        public delegate void OnItemAddDelegate(ItemData item);
        private OnItemAddDelegate _OnItemAdd;
        public event OnItemAddDelegate OnItemAdd
        {
            add { _OnItemAdd += value; }
            remove { _OnItemAdd -= value; }
        }

        /// <summary>
        /// When false, the update methods leave ProgressString unchanged, and UpdateProgressString
        /// changes nothing at all, not even IsIndeterminate or ETA.
        /// </summary>
        private bool _showProgressString = true;
        public bool IsProgressStringVisible { get { return _showProgressString; } set { _showProgressString = value; } }

        private IEnumerable<VideoInfo> VideoInfos = null;

        public ListViewCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates a pending row at 0% with a new Guid. For MP3, AAC and OGG the bitrate names the
        /// file; for other formats vInfo.Resolution does, so vInfo must then be non-null.
        /// </summary>
        public void Add(string fileName, string format, string size, string ETA, VideoInfo vInfo, VideoInfo audioIfNeeded, int bitrate = 0)
        {
            // Lowercasing lets ".MP3" match the checks below; Format is stored uppercase without
            // the dot, so ".Mp4" becomes "MP4", the form UpdateSize compares against.
            format = format.ToLower();
            
            // For example "clip" with ".mp3" at 192 gives "clip_192kbps", and "clip" with ".mp4"
            // at resolution 720 gives "clip_720p"; only the chosen branch of the conditional runs.
            // AVI and the audio formats are marked ConvertRequired.
            ItemData item = new ItemData() { 
                FileName = format == ".mp3" || format == ".aac" || format == ".ogg"  ? string.Format("{0}_{1}kbps", fileName, bitrate) : string.Format("{0}_{1}p", fileName, vInfo.Resolution), 
                Format = format.ToUpper().Replace(".",""), 
                Size = size, 
                ETA = ETA, ConvertRequired = format == ".avi" || format == ".mp3" || format == ".aac" || format == ".ogg", 
                Progress = 0, 
                ProgressString = "Pending...", 
                Guid = Guid.NewGuid(), 
                VideoInfo = vInfo, 
                ConvertBitrate = bitrate, 
                VideoInfoAudio = audioIfNeeded,
                IsVisibleButton = System.Windows.Visibility.Visible,
            };

            // New items go to the top, so every existing row's index shifts by one. Pending
            // updates look their row up again when they run.
            main.Items.Insert(0, item);

            // Raised after the insert, so handlers already find the row through GetCount and
            // GetItem.
            if(_OnItemAdd != null) _OnItemAdd(item);
        }

        /// <summary>
        /// The rectangle's Tag must hold the row's Guid; a click on a row that is no longer listed
        /// does nothing.
        /// </summary>
        private void ButtonX_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Guid guid = (Guid)((System.Windows.Shapes.Rectangle)sender).Tag;

            object[] obj = FindItem(guid);
            ItemData item = (ItemData)obj[0];

            if (item != null)
            {
                main.Items.Remove(item);

                // Raised only after the row is gone from the list.
                if (_OnItemRemove != null) _OnItemRemove(item.Guid);
            }
        }

        /// <summary>
        /// Does nothing when the row is missing or the value is unchanged, so repeated reports of
        /// the same percent queue no refresh. For example 42 gives "42%" when progress text is
        /// visible.
        /// </summary>
        public void UpdateProgress(Guid guid, int progress)
        {
            object[] obj = FindItem(guid);

            ItemData item = (ItemData)obj[0];

            if (item != null) 
            {  
                if (item.Progress != progress)
                {
                    item.Progress = progress;

                    if (IsProgressStringVisible) item.ProgressString = string.Format("{0}%", progress);

                    // The field change above is already made; this queued action only refreshes
                    // the row. It takes the same lock as FindItem, so a scan never sees the
                    // placeholder.
                    this.main.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lock (this.main) 
                        {
                            // This runs later on the UI thread, after rows may have been inserted
                            // or removed, so the row's index is taken now; a row that is gone is
                            // left alone.
                            int index = this.main.Items.IndexOf(item);
                            if (index == -1) return;

                            // Swapping in a throwaway object and back replaces the row in the
                            // list, so the row is redrawn from the item's current fields.
                            this.main.Items[index] = new object();
                            this.main.Items[index] = item;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Shows free text in place of a percent, turns off the indeterminate state and sets ETA to
        /// "-"; it only acts when the text differs and progress text is visible.
        /// </summary>
        public void UpdateProgressString(Guid guid, string text)
        {
            object[] obj = FindItem(guid);
            ItemData item = (ItemData)obj[0];

            if (item != null) 
            {
                if (item.ProgressString != text)
                {
                    if (IsProgressStringVisible)
                    {
                        item.IsIndeterminate = false;
                        item.ProgressString = string.Format("{0}", text);
                        item.ETA = "-";

                        this.main.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lock (this.main)
                            {
                                int index = this.main.Items.IndexOf(item);
                                if (index == -1) return;
                                this.main.Items[index] = new object();
                                this.main.Items[index] = item;
                            }
                        })); 
                    }
                }
            }
        }

        /// <summary>
        /// Formats seconds as described below and refreshes only when the text changes. With reload
        /// false the queued action only assigns the item back to its slot, without the placeholder
        /// swap the other methods use.
        /// </summary>
        public void UpdateETA(Guid guid, long seconds, bool reload = false)
        {
            object[] obj = FindItem(guid);
            ItemData item = (ItemData)obj[0];

            if (item != null)
            {
                TimeSpan time = TimeSpan.FromSeconds(seconds);

                string str = string.Empty;

                // Hours are shown only when they are nonzero, and include whole days. For example,
                // 3725 s shows as "01:02:05", 125 s as "02:05" and 90000 s as "25:00:00".
                int hours = (int)time.TotalHours;
                if (hours != 0)
                {
                    str = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, time.Minutes, time.Seconds);
                }
                else
                {
                    str = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
                }

                // Comparing the formatted text, not the seconds, means 125 s followed by 125.4 s
                // worth of ticks queue one refresh only.
                if (!item.ETA.Equals(str))
                {
                    item.ETA = str;
                    this.main.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lock (this.main)
                        {
                            int index = this.main.Items.IndexOf(item);
                            if (index == -1) return;

                            if (reload)
                            {
                                this.main.Items[index] = new object();
                            }

                            this.main.Items[index] = item;
                        }
                    })); 
                }
            }
        }

        /// <summary>
        /// For MP3, AAC and OGG rows the bytes argument is ignored and the size comes from
        /// AudioAnalizer.EstimateSize with the row's bitrate and the video's duration. Other rows
        /// show the bytes as megabytes.
        /// </summary>
        public void UpdateSize(Guid guid, long bytes)
        {
            object[] obj = FindItem(guid);
            ItemData item = (ItemData)obj[0];
            
            if (item != null)
            {
                string str = string.Empty;

                if (item.Format.ToUpper() == "MP3" || item.Format.ToUpper() == "AAC" || item.Format.ToUpper() == "OGG")
                {
                    // Replacing the comma keeps a dot decimal separator under cultures that format
                    // 3.4 as "3,4", so the text reads "3.4 MB" everywhere.
                    str = string.Format("{0:F1} MB", AudioAnalizer.EstimateSize(item.ConvertBitrate, item.VideoInfo.Duration)).Replace(",", ".");
                }
                else
                  str = string.Format("{0:F1} MB", ConvertBytesToMegabytes(bytes)).Replace(",", ".");

                if (!item.Size.Equals(str))
                {
                    item.Size = str;

                    this.main.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lock (this.main)
                        {
                            int index = this.main.Items.IndexOf(item);
                            if (index == -1) return;
                            this.main.Items[index] = new object();
                            this.main.Items[index] = item;
                        }
                    })); 
                }
            }
        }

        /// <summary>
        /// Like UpdateSize, but the megabyte value comes from AudioAnalizer.GetFileSize for the
        /// given path, whatever the row's format.
        /// </summary>
        public void UpdateSizeFromFile(Guid guid, string fullpath)
        {
            object[] obj = FindItem(guid);
            ItemData item = (ItemData)obj[0];

            if (item != null)
            {
                string str = string.Format("{0:F1} MB", AudioAnalizer.GetFileSize(fullpath)).Replace(",", ".");

                if (!item.Size.Equals(str))
                {
                    item.Size = str;

                    this.main.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lock (this.main)
                        {
                            int index = this.main.Items.IndexOf(item);
                            if (index == -1) return;
                            this.main.Items[index] = new object();
                            this.main.Items[index] = item;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Marks the row as busy converting: indeterminate progress, ETA "-", and the given text if
        /// progress text is visible. Unlike most updates it refreshes even when nothing changed.
        /// </summary>
        public void ConversionProcess(Guid guid, string convertingText)
        {
            object[] obj = FindItem(guid);
            ItemData item = (ItemData)obj[0];

            if (item != null)
            {
                item.IsIndeterminate = true;
                item.ETA = "-";
                
                if (IsProgressStringVisible)
                {
                    item.ProgressString = convertingText;
                }

                this.main.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lock (this.main)
                    {
                        int index = this.main.Items.IndexOf(item);
                        if (index == -1) return;
                        this.main.Items[index] = new object();
                        this.main.Items[index] = item;
                    }
                })); 
            }
        }

        /// <summary>
        /// Ends the conversion state: progress is set to 100 and the indeterminate state cleared;
        /// ETA is left as it was. It refreshes unconditionally.
        /// </summary>
        public void ConversionCompleted(Guid guid, string completedText)
        {
            object[] obj = FindItem(guid);
            ItemData item = (ItemData)obj[0];

            if (item != null)
            {
                item.IsIndeterminate = false;

                item.Progress = 100;

                if (IsProgressStringVisible)
                {
                    item.ProgressString = completedText;
                }

                this.main.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lock (this.main)
                    {
                        int index = this.main.Items.IndexOf(item);
                        if (index == -1) return;
                        this.main.Items[index] = new object();
                        this.main.Items[index] = item;
                    }
                })); 
            }
        }

        /// <summary>
        /// Shows or hides the row's button; the row is refreshed only when the visibility actually
        /// changes.
        /// </summary>
        public void UpdateVisiblityButton(Guid guid, Visibility value)
        {
            object[] obj = FindItem(guid);
            ItemData item = (ItemData)obj[0];

            if (item != null)
            {
                if (item.IsVisibleButton != value)
                {
                    item.IsVisibleButton = value;

                    this.main.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lock (this.main)
                        {
                            int index = this.main.Items.IndexOf(item);
                            if (index == -1) return;
                            this.main.Items[index] = new object();
                            this.main.Items[index] = item;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Divides twice by 1024, so 5242880 bytes give 5.0 and 1572864 bytes give 1.5.
        /// </summary>
        private double ConvertBytesToMegabytes(long bytes)
        {
            return (bytes / 1024f) / 1024f;
        }

        /// <summary>
        /// Returns a pair of the matching ItemData and its position from the top. When nothing
        /// matches, or any exception is thrown during the scan, it returns null with index 0.
        /// Callers must test the item for null, because index 0 also means the top row.
        /// </summary>
        private object[] FindItem(Guid guid)
        {
            int index = 0;

            try
            {
                lock (this.main)
                {
                    // Each entry is cast to ItemData; the lock keeps this scan from running while
                    // a queued refresh has the placeholder in a slot.
                    foreach (ItemData itm in this.main.Items)
                    {
                        if (itm.Guid == guid)
                        {
                            return new object[] { itm, index };
                        }

                        index += 1;
                    }
                }
            }
            catch 
            {
                return new object[] { null, 0 };
            }

          return new object[] { null, 0 };
        }

        public int GetCount()
        {
            return this.main.Items.Count;
        }

        /// <summary>
        /// Casts the entry at that position, counted from the newest row at index 0.
        /// </summary>
        public ItemData GetItem(int index)
        {
            return (ItemData)main.Items[index];
        }

        /// <summary>
        /// Looks for separate audio only when the row's video is MPEG-4 without audio and the
        /// target is AVI or MP4; otherwise it returns null.
        /// </summary>
        private VideoInfo IsAudioNeededAndFound(ItemData item)
        {
            VideoInfo ret = null;

            if (item.VideoInfo.VideoType == VideoType.Mpeg4 && item.VideoInfo.AudioType == AudioType.None && (item.Format.ToUpper() == "AVI" || item.Format.ToUpper() == "MP4"))
            {
                // Picks audio-only AAC streams (resolution 0) ordered by bitrate, highest first.
                // Distinct keeps the first stream of each bitrate and keeps that order, so First
                // yields the highest bitrate, e.g. 192 over 128.
                var res = VideoInfos.Where(v => v.VideoType == VideoType.Mpeg4 && v.Resolution == 0 && v.AudioType == AudioType.Aac).OrderByDescending(o => o.AudioBitrate).Distinct(new DistinctAudioComparer());
                if (res.Any()) ret = res.First();
            }

            return ret;
        }
    }
}
