using System;
using System.Collections.Generic;
using InstInterface.Requirements;

namespace InstInterface
{
    /// <summary>
    /// A product's install instruction as the installer program drives it; comparable, as the
    /// wizard compares its selections with Utils.Compare.
    /// </summary>
    public interface IProductInstallInstruction : IComparable
    {
        ProductDescription ProductDescription { get; }
        ProductInstructionStatusEnum Status { get; set; }
        ProductDescription UpdatedProduct { get; set; }
        IProductInstallInstructionProcessor InstructionProcessor { get; set; }
        List<ProductRequirement> GetRequirements();
        RunAfterProcessDesc GetRunAfterProcess();
        void AddCustomParam(string name, string value);
        string GetCustomParam(string name);
        bool ImportOldSettings { get; set; }
        bool OnlyUpdateOldVersion { get; set; }
        bool UninstallIsDeleteFromProgramFiles { get; set; }
        bool UninstallIsDeleteFromAppData { get; set; }
        List<ILicense> Licenses { get; }
        List<ProductShortcut> ProductShortcuts { get; }
        void DoActions();
        void RollbackActions();
    }
}
