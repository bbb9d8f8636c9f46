namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class SetProductsInfoCommand : Google.Protobuf.IMessage<SetProductsInfoCommand>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<SetProductsInfoCommand> _parser = new Google.Protobuf.MessageParser<SetProductsInfoCommand>(() => new SetProductsInfoCommand());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<SetProductsInfoCommand> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[2]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetProductsInfoCommand()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetProductsInfoCommand(SetProductsInfoCommand other) : this()
    {
        clientName_ = other.clientName_;
        entries_ = other.entries_.Clone();
        traefik_ = other.traefik_;
        hostsEntries_ = other.hostsEntries_.Clone();
        envsHash_ = other.envsHash_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetProductsInfoCommand Clone()
    {
        return new SetProductsInfoCommand(this);
    }

    /// <summary>Field number for the "client_name" field.</summary>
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

    /// <summary>Field number for the "Entries" field.</summary>
    public const int EntriesFieldNumber = 2;
    private static readonly Google.Protobuf.FieldCodec<global::Telbezo.Deploy.Messages.ProductInfo> _repeated_entries_codec
            = Google.Protobuf.FieldCodec.ForMessage(18, global::Telbezo.Deploy.Messages.ProductInfo.Parser);
    private readonly Google.Protobuf.Collections.RepeatedField<global::Telbezo.Deploy.Messages.ProductInfo> entries_ = new Google.Protobuf.Collections.RepeatedField<global::Telbezo.Deploy.Messages.ProductInfo>();
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.Collections.RepeatedField<global::Telbezo.Deploy.Messages.ProductInfo> Entries
    {
        get { return entries_; }
    }

    /// <summary>Field number for the "traefik" field.</summary>
    public const int TraefikFieldNumber = 3;
    private string traefik_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Traefik
    {
        get { return traefik_; }
        set
        {
            traefik_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "hosts_entries" field.</summary>
    public const int HostsEntriesFieldNumber = 4;
    private static readonly Google.Protobuf.Collections.MapField<string, string>.Codec _map_hostsEntries_codec
            = new Google.Protobuf.Collections.MapField<string, string>.Codec(Google.Protobuf.FieldCodec.ForString(10, ""), Google.Protobuf.FieldCodec.ForString(18, ""), 34);
    private readonly Google.Protobuf.Collections.MapField<string, string> hostsEntries_ = new Google.Protobuf.Collections.MapField<string, string>();
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.Collections.MapField<string, string> HostsEntries
    {
        get { return hostsEntries_; }
    }

    /// <summary>Field number for the "envs_hash" field.</summary>
    public const int EnvsHashFieldNumber = 5;
    private Google.Protobuf.ByteString envsHash_ = Google.Protobuf.ByteString.Empty;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.ByteString EnvsHash
    {
        get { return envsHash_; }
        set
        {
            envsHash_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as SetProductsInfoCommand);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SetProductsInfoCommand other)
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
        if(!entries_.Equals(other.entries_)) return false;
        if (Traefik != other.Traefik) return false;
        if (!HostsEntries.Equals(other.HostsEntries)) return false;
        if (EnvsHash != other.EnvsHash) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
        hash ^= entries_.GetHashCode();
        if (Traefik.Length != 0) hash ^= Traefik.GetHashCode();
        hash ^= HostsEntries.GetHashCode();
        if (EnvsHash.Length != 0) hash ^= EnvsHash.GetHashCode();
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
        entries_.WriteTo(ref output, _repeated_entries_codec);
        if (Traefik.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(Traefik);
        }
        hostsEntries_.WriteTo(ref output, _map_hostsEntries_codec);
        if (EnvsHash.Length != 0)
        {
            output.WriteRawTag(42);
            output.WriteBytes(EnvsHash);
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
        size += entries_.CalculateSize(_repeated_entries_codec);
        if (Traefik.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Traefik);
        }
        size += hostsEntries_.CalculateSize(_map_hostsEntries_codec);
        if (EnvsHash.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeBytesSize(EnvsHash);
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SetProductsInfoCommand other)
    {
        if (other == null)
        {
            return;
        }
        if (other.ClientName.Length != 0)
        {
            ClientName = other.ClientName;
        }
        entries_.Add(other.entries_);
        if (other.Traefik.Length != 0)
        {
            Traefik = other.Traefik;
        }
        hostsEntries_.MergeFrom(other.hostsEntries_);
        if (other.EnvsHash.Length != 0)
        {
            EnvsHash = other.EnvsHash;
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
        switch(tag)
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
                    entries_.AddEntriesFrom(ref input, _repeated_entries_codec);
                    break;
                }
                case 26:
                {
                    Traefik = input.ReadString();
                    break;
                }
                case 34:
                {
                    hostsEntries_.AddEntriesFrom(ref input, _map_hostsEntries_codec);
                    break;
                }
                case 42:
                {
                    EnvsHash = input.ReadBytes();
                    break;
                }
            }
        }
    }

}
