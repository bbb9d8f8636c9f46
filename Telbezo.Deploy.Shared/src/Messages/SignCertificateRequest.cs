namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class SignCertificateRequest : Google.Protobuf.IMessage<SignCertificateRequest>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<SignCertificateRequest> _parser = new Google.Protobuf.MessageParser<SignCertificateRequest>(() => new SignCertificateRequest());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<SignCertificateRequest> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[17]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SignCertificateRequest()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SignCertificateRequest(SignCertificateRequest other) : this()
    {
        clientName_ = other.clientName_;
        id_ = other.id_;
        data_ = other.data_;
        cn_ = other.cn_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SignCertificateRequest Clone()
    {
        return new SignCertificateRequest(this);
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

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 2;
    private string id_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Id
    {
        get { return id_; }
        set
        {
            id_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "data" field.</summary>
    public const int DataFieldNumber = 3;
    private Google.Protobuf.ByteString data_ = Google.Protobuf.ByteString.Empty;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.ByteString Data
    {
        get { return data_; }
        set
        {
            data_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "cn" field.</summary>
    public const int CnFieldNumber = 4;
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

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as SignCertificateRequest);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SignCertificateRequest other)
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
        if (Id != other.Id) return false;
        if (Data != other.Data) return false;
        if (Cn != other.Cn) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
        if (Id.Length != 0) hash ^= Id.GetHashCode();
        if (Data.Length != 0) hash ^= Data.GetHashCode();
        if (Cn.Length != 0) hash ^= Cn.GetHashCode();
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
        if (Id.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(Id);
        }
        if (Data.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteBytes(Data);
        }
        if (Cn.Length != 0)
        {
            output.WriteRawTag(34);
            output.WriteString(Cn);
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
        if (Id.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Id);
        }
        if (Data.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeBytesSize(Data);
        }
        if (Cn.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Cn);
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SignCertificateRequest other)
    {
        if (other == null)
        {
            return;
        }
        if (other.ClientName.Length != 0)
        {
            ClientName = other.ClientName;
        }
        if (other.Id.Length != 0)
        {
            Id = other.Id;
        }
        if (other.Data.Length != 0)
        {
            Data = other.Data;
        }
        if (other.Cn.Length != 0)
        {
            Cn = other.Cn;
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
                    Id = input.ReadString();
                    break;
                }
                case 26:
                {
                    Data = input.ReadBytes();
                    break;
                }
                case 34:
                {
                    Cn = input.ReadString();
                    break;
                }
            }
        }
    }

}
