/*
 * Holds a named asynchronous callback; the record only stores it and never invokes it.
 */
namespace Telbezo.Deploy.Worker.Actors;

public record UndoAction(string Name, Func<Task> Action);
