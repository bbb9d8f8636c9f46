using Google.Protobuf.Reflection;

namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class RemoveProductCommand : Google.Protobuf.IMessage<RemoveProductCommand>
    , Google.Protobuf.IMessage
    , System.IEquatable<RemoveProductCommand>
    , Google.Protobuf.IDeepCloneable<RemoveProductCommand>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<RemoveProductCommand> _parser
        = new Google.Protobuf.MessageParser<RemoveProductCommand>(() => new RemoveProductCommand());
    private Google.Protobuf.UnknownFieldSet _unknownFields;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<RemoveProductCommand> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[4]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveProductCommand()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveProductCommand(RemoveProductCommand other) : this()
    {
        clientName_ = other.clientName_;
        path_ = other.path_;
        pipeline_ = other.pipeline_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveProductCommand Clone()
    {
        return new RemoveProductCommand(this);
    }

    /// <summary>Field number for the "ClientName" field.</summary>
    public const int ClientNameFieldNumber = 1;
    private string clientName_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientName
    {
        get { return clientName_; }
        set
        {
            clientName_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "Path" field.</summary>
    public const int PathFieldNumber = 2;
    private string path_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Path
    {
        get { return path_; }
        set
        {
            path_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "Pipeline" field.</summary>
    public const int PipelineFieldNumber = 3;
    private string pipeline_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Pipeline
    {
        get { return pipeline_; }
        set
        {
            pipeline_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as RemoveProductCommand);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RemoveProductCommand other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (ClientName != other.ClientName) return false;
        if (Path != other.Path) return false;
        if (Pipeline != other.Pipeline) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
        if (Path.Length != 0) hash ^= Path.GetHashCode();
        if (Pipeline.Length != 0) hash ^= Pipeline.GetHashCode();
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
    {
        if (ClientName.Length != 0)
        {
            output.WriteRawTag(10);
            output.WriteString(ClientName);
        }
        if (Path.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(Path);
        }
        if (Pipeline.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(Pipeline);
        }
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (ClientName.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(ClientName);
        }
        if (Path.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Path);
        }
        if (Pipeline.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Pipeline);
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RemoveProductCommand other)
    {
        if (other == null)
        {
            return;
        }
        if (other.ClientName.Length != 0)
        {
            ClientName = other.ClientName;
        }
        if (other.Path.Length != 0)
        {
            Path = other.Path;
        }
        if (other.Pipeline.Length != 0)
        {
            Pipeline = other.Pipeline;
        }
        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
                // Abort on any end group tag.
                return;
            }
            switch (tag)
            {
                default:
                    _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 10:
                    {
                        ClientName = input.ReadString();
                        break;
                    }
                case 18:
                    {
                        Path = input.ReadString();
                        break;
                    }
                case 26:
                    {
                        Pipeline = input.ReadString();
                        break;
                    }
            }
        }
    }
}
