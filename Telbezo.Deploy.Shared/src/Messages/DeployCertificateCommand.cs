namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class DeployCertificateCommand : Google.Protobuf.IMessage<DeployCertificateCommand>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<DeployCertificateCommand> _parser = new Google.Protobuf.MessageParser<DeployCertificateCommand>(() => new DeployCertificateCommand());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<DeployCertificateCommand> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[11]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DeployCertificateCommand()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DeployCertificateCommand(DeployCertificateCommand other) : this()
    {
        clientName_ = other.clientName_;
        pipeline_ = other.pipeline_;
        scriptBeforeCert_ = other.scriptBeforeCert_;
        copyKeyTo_ = other.copyKeyTo_;
        copyCertTo_ = other.copyCertTo_;
        scriptAfterCert_ = other.scriptAfterCert_;
        keyType_ = other.keyType_;
        cn_ = other.cn_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DeployCertificateCommand Clone()
    {
        return new DeployCertificateCommand(this);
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

    /// <summary>Field number for the "pipeline" field.</summary>
    public const int PipelineFieldNumber = 2;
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

    /// <summary>Field number for the "script_before_cert" field.</summary>
    public const int ScriptBeforeCertFieldNumber = 3;
    private string scriptBeforeCert_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ScriptBeforeCert
    {
        get { return scriptBeforeCert_; }
        set
        {
            scriptBeforeCert_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "copy_key_to" field.</summary>
    public const int CopyKeyToFieldNumber = 4;
    private string copyKeyTo_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CopyKeyTo
    {
        get { return copyKeyTo_; }
        set
        {
            copyKeyTo_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "copy_cert_to" field.</summary>
    public const int CopyCertToFieldNumber = 5;
    private string copyCertTo_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CopyCertTo
    {
        get { return copyCertTo_; }
        set
        {
            copyCertTo_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "script_after_cert" field.</summary>
    public const int ScriptAfterCertFieldNumber = 6;
    private string scriptAfterCert_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ScriptAfterCert
    {
        get { return scriptAfterCert_; }
        set
        {
            scriptAfterCert_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "key_type" field.</summary>
    public const int KeyTypeFieldNumber = 7;
    private string keyType_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string KeyType
    {
        get { return keyType_; }
        set
        {
            keyType_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "cn" field.</summary>
    public const int CnFieldNumber = 8;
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
        return Equals(other as DeployCertificateCommand);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(DeployCertificateCommand other)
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
        if (Pipeline != other.Pipeline) return false;
        if (ScriptBeforeCert != other.ScriptBeforeCert) return false;
        if (CopyKeyTo != other.CopyKeyTo) return false;
        if (CopyCertTo != other.CopyCertTo) return false;
        if (ScriptAfterCert != other.ScriptAfterCert) return false;
        if (KeyType != other.KeyType) return false;
        if (Cn != other.Cn) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
        if (Pipeline.Length != 0) hash ^= Pipeline.GetHashCode();
        if (ScriptBeforeCert.Length != 0) hash ^= ScriptBeforeCert.GetHashCode();
        if (CopyKeyTo.Length != 0) hash ^= CopyKeyTo.GetHashCode();
        if (CopyCertTo.Length != 0) hash ^= CopyCertTo.GetHashCode();
        if (ScriptAfterCert.Length != 0) hash ^= ScriptAfterCert.GetHashCode();
        if (KeyType.Length != 0) hash ^= KeyType.GetHashCode();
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
        if (Pipeline.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(Pipeline);
        }
        if (ScriptBeforeCert.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(ScriptBeforeCert);
        }
        if (CopyKeyTo.Length != 0)
        {
            output.WriteRawTag(34);
            output.WriteString(CopyKeyTo);
        }
        if (CopyCertTo.Length != 0)
        {
            output.WriteRawTag(42);
            output.WriteString(CopyCertTo);
        }
        if (ScriptAfterCert.Length != 0)
        {
            output.WriteRawTag(50);
            output.WriteString(ScriptAfterCert);
        }
        if (KeyType.Length != 0)
        {
            output.WriteRawTag(58);
            output.WriteString(KeyType);
        }
        if (Cn.Length != 0)
        {
            output.WriteRawTag(66);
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
        if (Pipeline.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Pipeline);
        }
        if (ScriptBeforeCert.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(ScriptBeforeCert);
        }
        if (CopyKeyTo.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(CopyKeyTo);
        }
        if (CopyCertTo.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(CopyCertTo);
        }
        if (ScriptAfterCert.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(ScriptAfterCert);
        }
        if (KeyType.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(KeyType);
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
    public void MergeFrom(DeployCertificateCommand other)
    {
        if (other == null)
        {
            return;
        }
        if (other.ClientName.Length != 0)
        {
            ClientName = other.ClientName;
        }
        if (other.Pipeline.Length != 0)
        {
            Pipeline = other.Pipeline;
        }
        if (other.ScriptBeforeCert.Length != 0)
        {
            ScriptBeforeCert = other.ScriptBeforeCert;
        }
        if (other.CopyKeyTo.Length != 0)
        {
            CopyKeyTo = other.CopyKeyTo;
        }
        if (other.CopyCertTo.Length != 0)
        {
            CopyCertTo = other.CopyCertTo;
        }
        if (other.ScriptAfterCert.Length != 0)
        {
            ScriptAfterCert = other.ScriptAfterCert;
        }
        if (other.KeyType.Length != 0)
        {
            KeyType = other.KeyType;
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
                    Pipeline = input.ReadString();
                    break;
                }
                case 26:
                {
                    ScriptBeforeCert = input.ReadString();
                    break;
                }
                case 34:
                {
                    CopyKeyTo = input.ReadString();
                    break;
                }
                case 42:
                {
                    CopyCertTo = input.ReadString();
                    break;
                }
                case 50:
                {
                    ScriptAfterCert = input.ReadString();
                    break;
                }
                case 58:
                {
                    KeyType = input.ReadString();
                    break;
                }
                case 66:
                {
                    Cn = input.ReadString();
                    break;
                }
            }
        }
    }

}
