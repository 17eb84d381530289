/// <summary>
/// Two ways to repeat a sequence: Loop restarts it, PingPong runs it back and forth.
/// </summary>
public enum IterationMode {Loop, PingPong}
