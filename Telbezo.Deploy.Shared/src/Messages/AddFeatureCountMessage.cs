namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class AddFeatureCountMessage : Google.Protobuf.IMessage<AddFeatureCountMessage>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<AddFeatureCountMessage> _parser = new Google.Protobuf.MessageParser<AddFeatureCountMessage>(() => new AddFeatureCountMessage());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<AddFeatureCountMessage> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[30]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AddFeatureCountMessage()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AddFeatureCountMessage(AddFeatureCountMessage other) : this()
    {
        clientName_ = other.clientName_;
        artifactName_ = other.artifactName_;
        featureName_ = other.featureName_;
        content_ = other.content_;
        version_ = other.version_;
        date_ = other.date_ != null ? other.date_.Clone() : null;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AddFeatureCountMessage Clone()
    {
        return new AddFeatureCountMessage(this);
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

    /// <summary>Field number for the "artifact_name" field.</summary>
    public const int ArtifactNameFieldNumber = 2;
    private string artifactName_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ArtifactName
    {
        get { return artifactName_; }
        set
        {
            artifactName_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "feature_name" field.</summary>
    public const int FeatureNameFieldNumber = 3;
    private string featureName_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FeatureName
    {
        get { return featureName_; }
        set
        {
            featureName_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "content" field.</summary>
    public const int ContentFieldNumber = 4;
    private string content_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Content
    {
        get { return content_; }
        set
        {
            content_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 5;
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

    /// <summary>Field number for the "date" field.</summary>
    public const int DateFieldNumber = 6;
    private global::Google.Protobuf.WellKnownTypes.Timestamp date_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Date
    {
        get { return date_; }
        set
        {
            date_ = value;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as AddFeatureCountMessage);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(AddFeatureCountMessage other)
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
        if (ArtifactName != other.ArtifactName) return false;
        if (FeatureName != other.FeatureName) return false;
        if (Content != other.Content) return false;
        if (Version != other.Version) return false;
        if (!object.Equals(Date, other.Date)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
        if (ArtifactName.Length != 0) hash ^= ArtifactName.GetHashCode();
        if (FeatureName.Length != 0) hash ^= FeatureName.GetHashCode();
        if (Content.Length != 0) hash ^= Content.GetHashCode();
        if (Version.Length != 0) hash ^= Version.GetHashCode();
        if (date_ != null) hash ^= Date.GetHashCode();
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
        if (ArtifactName.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(ArtifactName);
        }
        if (FeatureName.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(FeatureName);
        }
        if (Content.Length != 0)
        {
            output.WriteRawTag(34);
            output.WriteString(Content);
        }
        if (Version.Length != 0)
        {
            output.WriteRawTag(42);
            output.WriteString(Version);
        }
        if (date_ != null)
        {
            output.WriteRawTag(50);
            output.WriteMessage(Date);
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
        if (ArtifactName.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(ArtifactName);
        }
        if (FeatureName.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(FeatureName);
        }
        if (Content.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Content);
        }
        if (Version.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Version);
        }
        if (date_ != null)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(Date);
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(AddFeatureCountMessage other)
    {
        if (other == null)
        {
            return;
        }
        if (other.ClientName.Length != 0)
        {
            ClientName = other.ClientName;
        }
        if (other.ArtifactName.Length != 0)
        {
            ArtifactName = other.ArtifactName;
        }
        if (other.FeatureName.Length != 0)
        {
            FeatureName = other.FeatureName;
        }
        if (other.Content.Length != 0)
        {
            Content = other.Content;
        }
        if (other.Version.Length != 0)
        {
            Version = other.Version;
        }
        if (other.date_ != null)
        {
            if (date_ == null)
            {
                Date = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            Date.MergeFrom(other.Date);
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
                    ArtifactName = input.ReadString();
                    break;
                }
                case 26:
                {
                    FeatureName = input.ReadString();
                    break;
                }
                case 34:
                {
                    Content = input.ReadString();
                    break;
                }
                case 42:
                {
                    Version = input.ReadString();
                    break;
                }
                case 50:
                {
                    if (date_ == null)
                    {
                        Date = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                    }
                    input.ReadMessage(Date);
                    break;
                }
            }
        }
    }

}
