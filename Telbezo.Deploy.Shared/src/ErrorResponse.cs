namespace Telbezo.Deploy;

/// <summary>
/// The error side of OneOf results. Value equality, so two errors with the same text are equal.
/// </summary>
public record ErrorResponse(string Text)
{
    public string GetErrorMessage() => Text;
}
