namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class DeployCertificate2Command : Google.Protobuf.IMessage<DeployCertificate2Command>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<DeployCertificate2Command> _parser = new Google.Protobuf.MessageParser<DeployCertificate2Command>(() => new DeployCertificate2Command());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<DeployCertificate2Command> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[12]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DeployCertificate2Command()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DeployCertificate2Command(DeployCertificate2Command other) : this()
    {
        clientName_ = other.clientName_;
        cn_ = other.cn_;
        cert_ = other.cert_;
        key_ = other.key_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DeployCertificate2Command Clone()
    {
        return new DeployCertificate2Command(this);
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

    /// <summary>Field number for the "cn" field.</summary>
    public const int CnFieldNumber = 2;
    private string cn_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Cn
    {
        get { return cn_; }
        set
        {
            cn_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "cert" field.</summary>
    public const int CertFieldNumber = 3;
    private Google.Protobuf.ByteString cert_ = Google.Protobuf.ByteString.Empty;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.ByteString Cert
    {
        get { return cert_; }
        set
        {
            cert_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "key" field.</summary>
    public const int KeyFieldNumber = 4;
    private Google.Protobuf.ByteString key_ = Google.Protobuf.ByteString.Empty;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.ByteString Key
    {
        get { return key_; }
        set
        {
            key_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as DeployCertificate2Command);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(DeployCertificate2Command other)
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
        if (Cn != other.Cn) return false;
        if (Cert != other.Cert) return false;
        if (Key != other.Key) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
        if (Cn.Length != 0) hash ^= Cn.GetHashCode();
        if (Cert.Length != 0) hash ^= Cert.GetHashCode();
        if (Key.Length != 0) hash ^= Key.GetHashCode();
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
        if (Cn.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(Cn);
        }
        if (Cert.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteBytes(Cert);
        }
        if (Key.Length != 0)
        {
            output.WriteRawTag(34);
            output.WriteBytes(Key);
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
        if (Cn.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Cn);
        }
        if (Cert.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeBytesSize(Cert);
        }
        if (Key.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeBytesSize(Key);
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(DeployCertificate2Command other)
    {
        if (other == null)
        {
            return;
        }
        if (other.ClientName.Length != 0)
        {
            ClientName = other.ClientName;
        }
        if (other.Cn.Length != 0)
        {
            Cn = other.Cn;
        }
        if (other.Cert.Length != 0)
        {
            Cert = other.Cert;
        }
        if (other.Key.Length != 0)
        {
            Key = other.Key;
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
                    Cn = input.ReadString();
                    break;
                }
                case 26:
                {
                    Cert = input.ReadBytes();
                    break;
                }
                case 34:
                {
                    Key = input.ReadBytes();
                    break;
                }
            }
        }
    }

}
