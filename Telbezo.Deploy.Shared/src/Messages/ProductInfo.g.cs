namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed partial class ProductInfo : Google.Protobuf.IMessage<ProductInfo>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<ProductInfo> _parser = new Google.Protobuf.MessageParser<ProductInfo>(() => new ProductInfo());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<ProductInfo> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[0]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProductInfo()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProductInfo(ProductInfo other) : this()
    {
        name_ = other.name_;
        version_ = other.version_;
        state_ = other.state_;
        endpoints_ = other.endpoints_.Clone();
        path_ = other.path_;
        info_ = other.info_.Clone();
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProductInfo Clone()
    {
        return new ProductInfo(this);
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 1;
    private string name_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name
    {
        get { return name_; }
        set
        {
            name_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 2;
    private string version_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Version
    {
        get { return version_; }
        set
        {
            version_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "state" field.</summary>
    public const int StateFieldNumber = 3;
    private global::Telbezo.Deploy.Messages.ServiceState state_ = global::Telbezo.Deploy.Messages.ServiceState.Unspecified;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Telbezo.Deploy.Messages.ServiceState State
    {
        get { return state_; }
        set
        {
            state_ = value;
        }
    }

    /// <summary>Field number for the "endpoints" field.</summary>
    public const int EndpointsFieldNumber = 4;
    private static readonly Google.Protobuf.FieldCodec<string> _repeated_endpoints_codec
            = Google.Protobuf.FieldCodec.ForString(34);
    private readonly Google.Protobuf.Collections.RepeatedField<string> endpoints_ = new Google.Protobuf.Collections.RepeatedField<string>();
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.Collections.RepeatedField<string> Endpoints
    {
        get { return endpoints_; }
    }

    /// <summary>Field number for the "path" field.</summary>
    public const int PathFieldNumber = 5;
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

    /// <summary>Field number for the "info" field.</summary>
    public const int InfoFieldNumber = 7;
    private static readonly Google.Protobuf.Collections.MapField<string, string>.Codec _map_info_codec
            = new Google.Protobuf.Collections.MapField<string, string>.Codec(Google.Protobuf.FieldCodec.ForString(10, ""), Google.Protobuf.FieldCodec.ForString(18, ""), 58);
    private readonly Google.Protobuf.Collections.MapField<string, string> info_ = new Google.Protobuf.Collections.MapField<string, string>();
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.Collections.MapField<string, string> Info
    {
        get { return info_; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as ProductInfo);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ProductInfo other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (Name != other.Name) return false;
        if (Version != other.Version) return false;
        if (State != other.State) return false;
        if(!endpoints_.Equals(other.endpoints_)) return false;
        if (Path != other.Path) return false;
        if (!Info.Equals(other.Info)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (Name.Length != 0) hash ^= Name.GetHashCode();
        if (Version.Length != 0) hash ^= Version.GetHashCode();
        if (State != global::Telbezo.Deploy.Messages.ServiceState.Unspecified) hash ^= State.GetHashCode();
        hash ^= endpoints_.GetHashCode();
        if (Path.Length != 0) hash ^= Path.GetHashCode();
        hash ^= Info.GetHashCode();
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
        if (Name.Length != 0)
        {
            output.WriteRawTag(10);
            output.WriteString(Name);
        }
        if (Version.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(Version);
        }
        if (State != global::Telbezo.Deploy.Messages.ServiceState.Unspecified)
        {
            output.WriteRawTag(24);
            output.WriteEnum((int) State);
        }
        endpoints_.WriteTo(ref output, _repeated_endpoints_codec);
        if (Path.Length != 0)
        {
            output.WriteRawTag(42);
            output.WriteString(Path);
        }
        info_.WriteTo(ref output, _map_info_codec);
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
        if (Name.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Name);
        }
        if (Version.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Version);
        }
        if (State != global::Telbezo.Deploy.Messages.ServiceState.Unspecified)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeEnumSize((int) State);
        }
        size += endpoints_.CalculateSize(_repeated_endpoints_codec);
        if (Path.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Path);
        }
        size += info_.CalculateSize(_map_info_codec);
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ProductInfo other)
    {
        if (other == null)
        {
            return;
        }
        if (other.Name.Length != 0)
        {
            Name = other.Name;
        }
        if (other.Version.Length != 0)
        {
            Version = other.Version;
        }
        if (other.State != global::Telbezo.Deploy.Messages.ServiceState.Unspecified)
        {
            State = other.State;
        }
        endpoints_.Add(other.endpoints_);
        if (other.Path.Length != 0)
        {
            Path = other.Path;
        }
        info_.MergeFrom(other.info_);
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
        switch(tag)
        {
                default:
                    _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 10:
                {
                    Name = input.ReadString();
                    break;
                }
                case 18:
                {
                    Version = input.ReadString();
                    break;
                }
                case 24:
                {
                    State = (global::Telbezo.Deploy.Messages.ServiceState) input.ReadEnum();
                    break;
                }
                case 34:
                {
                    endpoints_.AddEntriesFrom(ref input, _repeated_endpoints_codec);
                    break;
                }
                case 42:
                {
                    Path = input.ReadString();
                    break;
                }
                case 58:
                {
                    info_.AddEntriesFrom(ref input, _map_info_codec);
                    break;
                }
            }
        }
    }

}
