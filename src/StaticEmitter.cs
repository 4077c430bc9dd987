/*
 * Plays an MP3 in an endless loop from a fixed point in the world, scaling its loudness by the
 * listener's distance. The constructor opens the file and starts the output at once. From then
 * until Dispose, the device's own thread pulls blocks through LoopedSamples.Read, which reads the
 * static Listener for every block.
 */
using GTA.Math;
using NAudio.Wave;
using NLayer;
using System;

namespace AfterHoursSP
{
    public class StaticEmitter : IDisposable
    {
        private readonly Vector3 position;
        private readonly MpegFile file;
        private readonly WaveOutEvent output = new WaveOutEvent();

        public float Range { get; set; } = 1f;

        // The player's position, copied on the script thread each frame: the sound device reads the samples on
        // its own thread, where the game can't be asked.
        public static Vector3 Listener;

        public StaticEmitter(Vector3 position, string file)
        {
            this.position = position;
            this.file = new MpegFile(file);
            output.Init(new LoopedSamples(this));
            output.Play();
        }

        /// <summary>
        /// The output is disposed before the file, so the device stops pulling samples before the
        /// file they come from is closed.
        /// </summary>
        public void Dispose()
        {
            output.Dispose();
            file.Dispose();
        }

        private class LoopedSamples : ISampleProvider
        {
            private readonly StaticEmitter emitter;

            public LoopedSamples(StaticEmitter emitter)
            {
                this.emitter = emitter;
                WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(emitter.file.SampleRate, emitter.file.Channels);
            }

            public WaveFormat WaveFormat { get; }

            public int Read(float[] buffer, int offset, int count)
            {
                int read = emitter.file.ReadSamples(buffer, offset, count);
                // A short read means the file ended. It is rewound and the rest of the buffer is
                // filled from the start, so the loop has no gap.
                if (read < count)
                {
                    emitter.file.Time = TimeSpan.Zero;
                    read += emitter.file.ReadSamples(buffer, offset + read, count - read);
                }

                float distance = Listener.DistanceTo(emitter.position);
                // Within Range the volume is full; beyond it the volume falls as Range over
                // distance. With Range 1 and the listener 4 units away, the samples are scaled by
                // 0.25.
                float volume = distance <= emitter.Range ? 1f : emitter.Range / distance;
                for (int i = 0; i < read; i++) buffer[offset + i] *= volume;
                return read;
            }
        }
    }
}
