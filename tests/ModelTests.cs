/*
 * Tests the Velvenor event models: text becomes bytes, VelvenorParser.GetVelvenorEventType picks
 * the kind, the matching model's Init parses it, and the result is checked. Headers that are cut
 * short, number fields that are not numbers and a missing CR in a kind with rows must all make the
 * model Invalid rather than throw. Short or empty rows are dropped while the event is kept, and
 * two tests pin the field positions of LOADCOMP and PRODCOMPLETEDII.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CaoProv.BRILANIX.Velvenor;
using CaoProv.BRILANIX.Velvenor.Model;
using Xunit;

namespace Velvenor.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// These constants end in the CR that closes the header, so a test can append rows after
        /// them.
        /// </summary>
        private const string PCB2 = "PCBCHECKOUTII\t1\tT\tL1\tM1\t1\tP\tID\t-1\t1\r";
        private const string PCBP = "PCBCHECKOUTP\t1\tT\tL1\tM1\t1\tP\tID\tS\tS1\tV\tL\tD\t5\tN\tN1\tV\tL\tD\t1\t2\t3\tR\tB\tB1\tV\tL\tD\t24\t45\t0\t1\r";
        private const string PRINT = "PRINTCONDITION\t1\tT\tL1\tM1\t1\t2\t3\t4\t5\t6\t7\t8\t9\t10\t11\t12\t13\t14\r";

        /// <summary>Parses the text (one byte a character) the way the controller does: a new model of the frame's kind, then Init.</summary>
        private static BaseModel Parse(string text)
        {
            List<byte> data = new List<byte>(Encoding.GetEncoding(28591).GetBytes(text));
            BaseModel model;
            // A kind the switch does not list throws with the text, so a misclassified event fails
            // the test with an exception rather than counting as Invalid.
            switch (VelvenorParser.GetVelvenorEventType(data))
            {
                case VelvenorEventType.KeepAlive: model = new KEEPALIVE_Model(); break;
                case VelvenorEventType.PcbCheckout2: model = new PCBCHECKOUT2_Model(); break;
                case VelvenorEventType.LoadComp: model = new LOADCOMP_Model(); break;
                case VelvenorEventType.ProdStarted: model = new PRODSTARTED_Model(); break;
                case VelvenorEventType.FeederUsage: model = new FEEDERUSAGE_Model(); break;
                case VelvenorEventType.NozzleUsage: model = new NOZZLEUSAGE_Model(); break;
                case VelvenorEventType.PcbCheckoutP: model = new PCBCHECKOUTP_Model(); break;
                case VelvenorEventType.PrintCondition: model = new PRINTCONDITION_Model(); break;
                case VelvenorEventType.ProdCompleted2: model = new PRODCOMPLETED2_Model(); break;
                default: throw new ArgumentException(text);
            }
            model.Init(data);
            return model;
        }

        /// <summary>
        /// Each case is classified as its kind by its name but breaks one rule of the body, and the
        /// model must report Invalid for it.
        /// </summary>
        [Theory]
        // a header that is too short
        [InlineData("PCBCHECKOUTII\t1\tT\tL1\tM1\t1\tP\tID\t-1\r1\t1\t1\t1\tP\tR\tF\t0\t1\tX")]
        [InlineData("LOADCOMP\t1\tT\tL1\tM1\r1\t5\tP\tF\tR\t100")]
        [InlineData("PRODSTARTED\t1\tT\tL1\tM1\t1\t1\t0\tP")]
        [InlineData("FEEDERUSAGE\t1\tT\tL1\tM1\r1\t1\tF\tN\t1\t0\t0\t0\t0\t0\t0")]
        [InlineData("NOZZLEUSAGE\t1\tT\tL1\tM1\r1\t1\tN\tN\tS\tS\t1\t0\t0\t0\t0\t0\t0")]
        [InlineData("PCBCHECKOUTP\t1\tT\tL1\tM1\t1\tP\tID\r1\tB")]
        [InlineData("PRINTCONDITION\t1\tT\tL1\tM1\t1\t2\r1\t2\t3")]
        [InlineData("PRODCOMPLETEDII\t1\tT\tL1\tM1\t1\t1\t0\tP\t5\t4\t1\tA")]
        // a number field that is not a number
        [InlineData("KEEPALIVE\tX")]
        [InlineData("PCBCHECKOUTII\t1\tT\tL1\tM1\tX\tP\tID\t-1\t1\r")]
        [InlineData("LOADCOMP\t1\tT\tL1\tM1\t2\r1\t5\tP\tF\tR\tX")]
        [InlineData("PRODSTARTED\t1\tT\tL1\tM1\t1\t1\t0\tP\tX")]
        [InlineData("FEEDERUSAGE\t1\tT\tL1\tM1\t1\r1\t1\tF\tN\tX\t0\t0\t0\t0\t0\t0")]
        [InlineData("NOZZLEUSAGE\tX\tT\tL1\tM1\t1\r")]
        [InlineData("PCBCHECKOUTP\t1\tT\tL1\tM1\t1\tP\tID\tS\tS1\tV\tL\tD\t5\tN\tN1\tV\tL\tD\tX\t2\t3\tR\tB\tB1\tV\tL\tD\t24\t45\t0\t1\r")]
        [InlineData(PCBP + "1\t0\tX\t100\t110")]
        [InlineData(PRINT + "1\tX\t20")]
        [InlineData("PRODCOMPLETEDII\t1\tT\tL1\tM1\t1\t1\t0\tP\tX\t4\t1\tA\t100")]
        // no CR where the kind has rows
        [InlineData("PCBCHECKOUTII\t1\tT\tL1\tM1\t1\tP\tID\t-1\t1")]
        [InlineData("LOADCOMP\t1\tT\tL1\tM1\t2")]
        [InlineData("FEEDERUSAGE\t1\tT\tL1\tM1\t1")]
        [InlineData("NOZZLEUSAGE\t1\tT\tL1\tM1\t1")]
        [InlineData("PRINTCONDITION\t1\tT\tL1\tM1\t1\t2\t3\t4\t5\t6\t7\t8\t9\t10\t11\t12\t13\t14")]
        public void MalformedEventsAreInvalid(string text)
        {
            Assert.Equal(VelvenorEventType.Invalid, Parse(text).EventTypeEnum);
        }

        /// <summary>
        /// Each case holds one complete row and one row that is cut short or starts empty, and the
        /// function reads how many rows were kept, which must be 1; in the LOADCOMP case the second
        /// row has five fields against the first row's six.
        /// </summary>
        public static TheoryData<string, Func<BaseModel, int>> ShortRows = new TheoryData<string, Func<BaseModel, int>>
        {
            { PCB2 + "1\t1\t1\t1\tP\tR\tF\t0\t1\tX\r2\t1\t1\t1\tP\tR\tF\t0\t1", m => ((PCBCHECKOUT2_Model)m).UsedComponents2.NumList },
            { "LOADCOMP\t1\tT\tL1\tM1\t2\r1\t5\tP\tF\tR\t100\r2\t5\tP\tF\tR", m => ((LOADCOMP_Model)m).NumList },
            { "FEEDERUSAGE\t1\tT\tL1\tM1\t1\r1\t1\tF\tN\t1\t0\t0\t0\t0\t0\t0\r2\t1\tF\tN\t1\t0\t0\t0\t0\t0", m => ((FEEDERUSAGE_Model)m).FeederUsageInfoModel.NumList },
            { "NOZZLEUSAGE\t1\tT\tL1\tM1\t1\r1\t1\tN\tN\tS\tS\t1\t0\t0\t0\t0\t0\t0\r2\t1\tN\tN\tS\tS\t1\t0\t0\t0\t0\t0", m => ((NOZZLEUSAGE_Model)m).NozzleUsageInfoModel.NumList },
            { PCBP + "1\tB1\r\tB2\r1\t2\t3\t4", m => ((PCBCHECKOUTP_Model)m).UsedBoardIDModel.UsedBoardIDRowList.Count },
            { PRINT + "1\t60\r\t60\r1\t2\t3\t4", m => ((PRINTCONDITION_Model)m).UsedSqueegeeModel.NumList2 },
        };

        [Theory]
        [MemberData(nameof(ShortRows))]
        public void ShortOrEmptyRowsAreDroppedAndTheEventKept(string text, Func<BaseModel, int> rows)
        {
            BaseModel model = Parse(text);
            Assert.NotEqual(VelvenorEventType.Invalid, model.EventTypeEnum);
            Assert.Equal(1, rows(model));
        }

        [Fact]
        public void LoadCompHeaderEndsAtTheFirstCR()
        {
            // The header is LOADCOMP, SeqID 4, the time, L1, M1 and ModuleNo 2, up to the first
            // CR; the single row after it gives StageNo 1, SlotNo 5 and Quantity 100, so the
            // header's 2 is the module number and not a row count.
            LOADCOMP_Model model = (LOADCOMP_Model)Parse("LOADCOMP\t4\t20261213080000\tL1\tM1\t2\r1\t5\tP-1\tF-1\tR-1\t100");
            Assert.Equal(VelvenorEventType.LoadComp, model.EventTypeEnum);
            Assert.Equal(4, model.SeqID);
            Assert.Equal("20261213080000", model.Time);
            Assert.Equal(2, model.ModuleNo);
            LOADCOMPRow_Model row = Assert.Single(model.LoadComponentList);
            Assert.Equal(1, row.StageNo);
            Assert.Equal(5, row.SlotNo);
            Assert.Equal(100, row.Quantity);
        }

        [Fact]
        public void ProdCompletedBSInfoBitIsField12()
        {
            PRODCOMPLETED2_Model model = (PRODCOMPLETED2_Model)Parse("PRODCOMPLETEDII\t9\t20261213091000\tL1\tM1\t1\t2\t0\tPROG1\t55\t10\t3\tA\u0080\t1234");
            Assert.Equal(VelvenorEventType.ProdCompleted2, model.EventTypeEnum);
            Assert.Equal(new byte[] { 0x41, 0x80 }, model.BSInfoBit);
            Assert.Equal(1234u, model.CycleTime);
            Assert.Equal(55, model.PanelNo);
        }
    }
}
