using System;

namespace Nordemex.Core.License
{
    /// <summary>
    /// Type of license build options
    /// </summary>
    [FlagsAttribute]
    public enum Options
    {
        /// <summary>
        /// Flags: a license can combine several options, for example Bacnet | DBatch gives 0x402.
        /// </summary>
        Empty = 0x0,     //no options
        Review = 0x1,    //create report with review task
        Bacnet = 0x2,    //use BACnet
        DRConnect = 0x4, //dt connect
        Loytec = 0x8,    //loytec
        PcVue = 0x10,    //pcvue
        TView = 0x20,    //tview
        Dingchen = 0x40,   //dingchen
        Indusoft = 0x80,  //indusoft
        IsiReport = 0x100, //isi
        WonderWare = 0x200, //wonderware
        DBatch = 0x400,
    }
}
