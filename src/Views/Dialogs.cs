/*
 * Declares the item kinds that can be added and the available help topics.
 */
namespace DaltaRen.Desktop.Views;

public enum AddItemKind { Panel, Battery }

public enum HelpTopic { Inverter, Battery, Panels, Environment }
