namespace Fiddler { }
