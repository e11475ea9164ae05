// Stand-in for the FairyGUI UI library: the scripts only name its namespace in `using` lines.
namespace FairyGUI { }
