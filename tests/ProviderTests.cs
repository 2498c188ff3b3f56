using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CaoProv.BRILANIX.Velvenor;
using ORiN2.ManagedCaoProvBase;
using VelvenorMachine;
using Xunit;

// The controller fills its static variable maps on first use, and the installer tests share the
// registry, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velvenor.Tests
{
    public class ProviderTests
    {
        private const string PRODSTARTED = "PRODSTARTED\t13\t20261213090200\tL1\tM1\t1\t1\t0\tPROG1\t101";
        private const string PRODCOMPLETED = "PRODCOMPLETEDII\t18\t20261213090700\tL1\tM2\t3\t1\t0\tPROG2\t102\t4\t1\tA\t4567";

        /// <summary>The real controller connected to the machine stand-in on a free port of 127.0.0.1.</summary>
        private sealed class Session : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which Machine.Port reads back for the
            /// option string.
            /// </summary>
            public readonly Machine Machine = new Machine(0, TextWriter.Null);
            public readonly CaoManagedProvController Controller = new CaoManagedProvController();
            /// <summary>
            /// A BlockingCollection lets the test wait with a timeout for messages that the
            /// controller may raise from other threads.
            /// </summary>
            public readonly BlockingCollection<CaoManagedProvMessageBase> Messages = new BlockingCollection<CaoManagedProvMessageBase>();
            private Task Peer;

            public Session()
            {
                Controller.OnMessage += message => Messages.Add(message);
            }

            /// <summary>The machine answers the handshake, then runs the script; a null script never answers.</summary>
            public void Connect(string options, Action<Machine> script)
            {
                // The machine side starts on its own task before Connect, because the controller
                // needs the handshake answers while Connect is still running.
                Peer = Task.Run(() =>
                {
                    Machine.Accept();
                    // With a null script the machine accepts but never reads SETEV, so the
                    // controller gets no answer and runs into its timeout.
                    if (script != null && Machine.Handshake())
                    {
                        script(Machine);
                    }
                });
                // The extra options are appended right after the port, so they start with a comma,
                // as in ",Timeout=300".
                Controller.Connect("", "Conn=eth:127.0.0.1:" + Machine.Port + options);
            }

            public bool PeerDone()
            {
                // Waits at most 5 seconds; false means the script has not finished.
                return Peer.Wait(5000);
            }

            public List<CaoManagedProvMessageBase> Take(int count)
            {
                List<CaoManagedProvMessageBase> list = new List<CaoManagedProvMessageBase>();
                CaoManagedProvMessageBase message;
                // Stops after count messages or after 5 seconds without one, so a missing message
                // shows up as a shorter list in the assertion instead of a hang.
                while (list.Count < count && Messages.TryTake(out message, 5000))
                {
                    list.Add(message);
                }
                return list;
            }

            public object Value(string machine, string name)
            {
                if (machine == null)
                {
                    return Controller.AddVariable(name, "").Value;
                }
                // Each call adds a new extension and variable for the given MachineName, so the
                // value comes from the controller's state for that machine at the time of the
                // call.
                return Controller.AddExtension(machine, "MachineName=" + machine).AddVariable(name, "").Value;
            }

            public void Dispose()
            {
                Machine.Dispose();
            }
        }

        private static void SendSampleEvents(Machine machine)
        {
            // KeepAlive waits for the controller's answer, so the events from events.txt are sent
            // only after that exchange.
            machine.KeepAlive(1);
            foreach (string ev in Machine.ReadEvents("events.txt"))
            {
                machine.SendEvent(ev);
            }
        }

        [Fact]
        public void SampleEventsBecomeMessagesAndVariables()
        {
            using (Session session = new Session())
            {
                session.Connect("", SendSampleEvents);
                // The 17 numbers below are the keep-alive 0 and one message per event header, plus
                // one per row for PCBCHECKOUTII (2), FEEDERUSAGE (6), NOZZLEUSAGE (8) and
                // PRINTCONDITION (12, 13); each row message carries its event's name as the
                // Description.
                List<CaoManagedProvMessageBase> messages = session.Take(17);

                Assert.Equal(new[] { 0, 1, 2, 2, 3, 4, 5, 6, 6, 7, 8, 8, 9, 11, 12, 13, 10 }, messages.Select(m => m.Number));
                Assert.Equal(new[] { "KEEPALIVE", "PCBCHECKOUTII", "PCBCHECKOUTII", "PCBCHECKOUTII", "LOADCOMP", "PRODSTARTED", "FEEDERUSAGE", "FEEDERUSAGE", "FEEDERUSAGE",
                    "NOZZLEUSAGE", "NOZZLEUSAGE", "NOZZLEUSAGE", "PCBCHECKOUTP", "PRINTCONDITION", "PRINTCONDITION", "PRINTCONDITION", "PRODCOMPLETEDII" }, messages.Select(m => m.Description));
                Assert.Equal(new object[] { 11, "20261213090000" }, messages[1].Value);
                // A row message's value starts with its event's SeqID and time (11 and the same
                // time as the header in messages[1]), followed by the row's own fields.
                Assert.Equal(new object[] { 11, "20261213090000", 2, (byte)1, (byte)2, 11, "PART-B", "REEL-B", "FDR-B", (byte)1, (ushort)1, "R2" }, messages[3].Value);
                Assert.Equal("M2", messages[4].Source);
                Assert.Equal(new object[] { 16, "20261213090500", (short)24, "SCR-01", 12, -8, 3, "SLD-01" }, messages[12].Value);
                Assert.Equal(new object[] { 17, "20261213090600", (byte)1, (ushort)40, (ushort)120 }, messages[15].Value);

                Assert.Equal(true, session.Value(null, "@ISCONNECTED"));
                Assert.Equal(new[] { "M1", "M2" }, session.Value(null, "@MACHINE_NAME_LIST"));
                Assert.Equal("20261213090200", session.Value("M1", "@PRODSTARTED_TIME"));
                // M1 sent no LOADCOMP while M2 did, so each extension keeps only what came from
                // its own machine.
                Assert.Null(session.Value("M1", "@LOADCOMP_TIME"));
                Assert.Equal("20261213090100", session.Value("M2", "@LOADCOMP_TIME"));
                Assert.Equal(new object[] { new object[] { (byte)1, 500L, (ushort)20 } }, session.Value("M1", "@SNAPOFFSPEED_DATAS"));
                Assert.Equal(4567u, session.Value("M2", "@CYCLETIME"));

                session.Controller.Disconnect();
                Assert.Equal(false, session.Value(null, "@ISCONNECTED"));
            }
        }

        [Fact]
        public void RecordDataFalseGivesHeaderMessagesOnly()
        {
            using (Session session = new Session())
            {
                session.Connect(",RecordData=false", SendSampleEvents);
                // Compared with the full list, the row numbers 2, 6, 8, 12 and 13 are gone and the
                // nine header messages remain in the same order.
                Assert.Equal(new[] { 0, 1, 3, 4, 5, 7, 9, 11, 10 }, session.Take(9).Select(m => m.Number));
            }
        }

        [Fact]
        public void MessageFalseGivesNoMessagesButTheVariablesFill()
        {
            using (Session session = new Session())
            {
                // The final KeepAlive(2) returns only after the controller answers, so once
                // PeerDone is true the events before it have been handled, and an empty queue
                // shows no messages were raised rather than not yet.
                session.Connect(",Message=false", machine => { SendSampleEvents(machine); machine.KeepAlive(2); });
                Assert.True(session.PeerDone());
                Assert.Empty(session.Messages);
                Assert.Equal(102, session.Value("M2", "@PANEL_NO"));
            }
        }

        [Fact]
        public void SyncMessageFalseStillDelivers()
        {
            using (Session session = new Session())
            {
                session.Connect(",SyncMessage=false", SendSampleEvents);
                // All 17 messages must still arrive with SyncMessage=false; Take waits for each,
                // so a later delivery still counts.
                Assert.Equal(17, session.Take(17).Count);
            }
        }

        [Theory]
        [InlineData("Timeout=100")]
        [InlineData("Conn=com:1")]
        [InlineData("Conn=udp:127.0.0.1:30040")]
        public void ConnectionsOtherThanEthernetAreRefused(string option)
        {
            // Only an eth connection is accepted: an option without Conn, a COM connection and a
            // UDP connection all throw ArgumentException from Connect.
            Assert.Throws<ArgumentException>(() => new CaoManagedProvController().Connect("", option));
        }

        [Theory]
        [InlineData(1, 0, unchecked((int)0x80110001))]
        [InlineData(0, 1, unchecked((int)0x80110002))]
        public void ARefusedHandshakeFailsWithItsHResult(int setEvResult, int startEvResult, int hresult)
        {
            using (Session session = new Session())
            {
                session.Machine.SetEvResult = setEvResult;
                session.Machine.StartEvResult = startEvResult;
                Exception ex = Assert.ThrowsAny<Exception>(() => session.Connect("", machine => { }));
                Assert.Equal(hresult, ex.HResult);
            }
        }

        [Fact]
        public void APeerThatNeverAnswersTimesOutWithinTheTimeoutOption()
        {
            using (Session session = new Session())
            {
                Stopwatch watch = Stopwatch.StartNew();
                // The machine never answers, so Connect must give up with TimeoutException after
                // about 300 ms; the range allows for scheduling delays without accepting a wait
                // much longer than the option.
                Assert.Throws<TimeoutException>(() => session.Connect(",Timeout=300", null));
                Assert.InRange(watch.ElapsedMilliseconds, 250, 2000);
            }
        }

        [Fact]
        public void KeepAliveIsAnsweredWithTheSameNumber()
        {
            string ack = null;
            using (Session session = new Session())
            {
                // The machine sends KEEPALIVE with 7 and keeps the text of the controller's
                // answer, which must echo the same number.
                session.Connect("", machine => ack = machine.KeepAlive(7));
                Assert.True(session.PeerDone());
            }
            Assert.Equal("KEEPALIVE_ACK\t7", ack);
        }

        /// <summary>
        /// Each case gives the chunks the machine writes and the message numbers expected apart
        /// from the keep-alive 0: PRODSTARTED gives 4 and PRODCOMPLETEDII gives 10.
        /// </summary>
        public static TheoryData<string, byte[][], int[]> Framing()
        {
            byte[] started = Machine.Frame(PRODSTARTED);
            byte[] completed = Machine.Frame(PRODCOMPLETED);
            byte[] badLength = Machine.Frame(PRODSTARTED);
            // Raising the lowest length byte makes the frame declare one byte more than it holds;
            // that frame must give no message, and the PRODCOMPLETEDII sent after it must still
            // arrive.
            badLength[3]++;
            return new TheoryData<string, byte[][], int[]>
            {
                { "split over two reads", new[] { started.Take(10).ToArray(), started.Skip(10).ToArray() }, new[] { 4 } },
                { "two frames in one read", new[] { started.Concat(completed).ToArray() }, new[] { 4, 10 } },
                { "length that does not match", new[] { badLength, completed }, new[] { 10 } },
                { "bytes before a frame that are not STX", new[] { new byte[] { 0, 0, 0, 4, (byte)'x', (byte)'y', 3 }.Concat(started).ToArray() }, new[] { 4 } },
            };
        }

        [Theory]
        [MemberData(nameof(Framing))]
        public void ReceiveFraming(string name, byte[][] chunks, int[] numbers)
        {
            using (Session session = new Session())
            {
                session.Connect("", machine =>
                {
                    foreach (byte[] chunk in chunks)
                    {
                        machine.Send(chunk);
                        // The pause makes each chunk likely to reach the controller as a separate
                        // read.
                        Thread.Sleep(100);
                    }
                    // The answer comes after everything before it has been handled.
                    machine.KeepAlive(9);
                });
                Assert.True(session.PeerDone(), name);
                // Keep-alive messages (number 0) are filtered out, so only the frames under test
                // are compared.
                Assert.Equal(numbers, session.Messages.Select(m => m.Number).Where(n => n != 0));
            }
        }
    }
}
