using System;
using CaoProv.BRILANIX.Velvenor;
using ORiN2.ManagedCaoProvBase;
using Xunit;

namespace Velvenor.Tests
{
    public class VariableTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own controller
        /// and no extensions left over from another test.
        /// </summary>
        private readonly CaoManagedProvController controller = new CaoManagedProvController();

        [Theory]
        [InlineData("@NO_SUCH_VARIABLE")]
        [InlineData("@LOADCOMP_TIME")]
        [InlineData("MAKER_NAME")]
        public void NamesNotRegisteredForTheControllerAreRefusedAtCreation(string name)
        {
            // The data covers an unknown name, an extension-level name and a controller name
            // without its leading @, and each must fail at AddVariable.
            Assert.Throws<NotImplementedException>(() => controller.AddVariable(name, ""));
        }

        [Fact]
        public void AnExtensionWithoutMachineNameIsRefused()
        {
            Assert.Throws<ArgumentException>(() => controller.AddExtension("M1", ""));
            // The MachineName option must be present and must have a non-empty value.
            Assert.Throws<ArgumentException>(() => controller.AddExtension("M1", "MachineName="));
        }

        [Fact]
        public void EachParentListsOnlyItsOwnVariables()
        {
            Assert.Equal(new[] { "@MAKER_NAME", "@VERSION", "@ISCONNECTED", "@MACHINE_NAME_LIST" }, (string[])controller.get_VariableNames(""));
            string[] names = (string[])controller.AddExtension("M1", "MachineName=M1").get_VariableNames("");
            // The extension keeps its own list, which includes extension names and leaves out the
            // controller's.
            Assert.Equal(15, names.Length);
            Assert.Contains("@LOADCOMP_TIME", names);
            Assert.DoesNotContain("@MAKER_NAME", names);
            Assert.Empty((string[])new CaoManagedProvRobot().get_VariableNames(""));
            Assert.Empty((string[])new CaoManagedProvTask().get_VariableNames(""));
            Assert.Empty((string[])new CaoManagedProvFile().get_VariableNames(""));
        }

        [Fact]
        public void GetValueNeedsLaneNoAndSetValueIsRefused()
        {
            // The lowercase name is expected to match the registered @LOADCOMP_TIME.
            CaoManagedProvVariableBase variable = controller.AddExtension("M1", "MachineName=M1").AddVariable("@loadcomp_time", "");
            Assert.Throws<ArgumentException>(() => variable.GetValue("LineName=L1,ModuleNo=1"));
            // With LaneNo present, the read returns the same value as the Value property.
            Assert.Equal(variable.Value, variable.GetValue("LineName=L1,ModuleNo=1,LaneNo=1"));
            // Writing is refused even when LaneNo is supplied.
            Assert.Throws<NotImplementedException>(() => variable.SetValue("20261213080000", "LaneNo=1"));
        }
    }
}
