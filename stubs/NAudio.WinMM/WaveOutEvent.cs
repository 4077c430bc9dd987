// Stand-in for the sound device behind NAudio.WinMM's WaveOutEvent, not NAudio.WinMM itself: this machine has
// no sound device. It reads the samples on a background thread at the format's real-time pace, discards
// them, and says on standard output when it starts and stops, with the peak level of the float samples it
// read (the mod's emitters give float samples), and the peak of each second it plays.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOutEvent : IWavePlayer
    {
        private IWaveProvider source;
        private Thread thread;
        private volatile bool stopping;

        public float Volume { get; set; } = 1f;
        public PlaybackState PlaybackState { get; private set; }
        public WaveFormat OutputWaveFormat => source.WaveFormat;

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public void Init(IWaveProvider waveProvider) => source = waveProvider;

        public void Play()
        {
            if (PlaybackState == PlaybackState.Playing) return;
            PlaybackState = PlaybackState.Playing;
            stopping = false;
            Console.WriteLine("sound device: playing " + source.WaveFormat);
            thread = new Thread(Pump) { IsBackground = true };
            thread.Start();
        }

        public void Pause() => throw new NotSupportedException("the sound device stand-in does not pause");

        public void Stop()
        {
            stopping = true;
            thread?.Join();
        }

        public void Dispose() => Stop();

        private void Pump()
        {
            WaveFormat format = source.WaveFormat;
            byte[] buffer = new byte[format.AverageBytesPerSecond / 10 / format.BlockAlign * format.BlockAlign];
            Stopwatch clock = Stopwatch.StartNew();
            long total = 0;
            float peak = 0f, secondPeak = 0f;
            int read;
            while (!stopping && (read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i + 4 <= read && format.Encoding == WaveFormatEncoding.IeeeFloat; i += 4)
                    secondPeak = Math.Max(secondPeak, Math.Abs(BitConverter.ToSingle(buffer, i)));
                peak = Math.Max(peak, secondPeak);
                if ((total + read) / format.AverageBytesPerSecond > total / format.AverageBytesPerSecond)
                {
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound device: {0} s played, peak {1:0.00} in the last second", (total + read) / format.AverageBytesPerSecond, secondPeak * Volume));
                    secondPeak = 0f;
                }
                total += read;
                int ahead = (int)(total * 1000 / format.AverageBytesPerSecond - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
            }
            PlaybackState = PlaybackState.Stopped;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound device: stopped after {0:0.00} s, peak {1:0.00}", (double)total / format.AverageBytesPerSecond, peak * Volume));
            PlaybackStopped?.Invoke(this, new StoppedEventArgs());
        }
    }
}
