using System.Xml.Serialization;


[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class RecoveryPlans {
    
    private RecoveryPlansRecoveryGroup[] recoveryGroupField;
    
    private string versionField;

    [System.Xml.Serialization.XmlElementAttribute("RecoveryGroup", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public RecoveryPlansRecoveryGroup[] RecoveryGroup {
        get {
            return this.recoveryGroupField;
        }
        set {
            this.recoveryGroupField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class RecoveryPlansRecoveryGroup {
    
    private RecoveryPlansRecoveryGroupRecoveryItem[] recoveryItemField;
    
    private string groupnameField;
    
    private string databasenameField;
    
    private string filegroupnameField;
    
    [System.Xml.Serialization.XmlElementAttribute("RecoveryItem", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public RecoveryPlansRecoveryGroupRecoveryItem[] RecoveryItem {
        get {
            return this.recoveryItemField;
        }
        set {
            this.recoveryItemField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string groupname {
        get {
            return this.groupnameField;
        }
        set {
            this.groupnameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string databasename {
        get {
            return this.databasenameField;
        }
        set {
            this.databasenameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string filegroupname {
        get {
            return this.filegroupnameField;
        }
        set {
            this.filegroupnameField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class RecoveryPlansRecoveryGroupRecoveryItem {
    
    private RecoveryPlansRecoveryGroupRecoveryItemStripe[] stripeField;
    
    private string indexpathField;
    
    private string subspaceField;
    
    private string levelField;
    
    private string savetimeField;
    
    private string createtimeField;
    
    private string completiontimeField;
    
    private string pittimeField;
    
    private string rmodelField;
    
    private string numberofstripesField;
    
    private string objectinfoField;
    
    [System.Xml.Serialization.XmlElementAttribute("Stripe", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public RecoveryPlansRecoveryGroupRecoveryItemStripe[] Stripe {
        get {
            return this.stripeField;
        }
        set {
            this.stripeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string indexpath {
        get {
            return this.indexpathField;
        }
        set {
            this.indexpathField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string subspace {
        get {
            return this.subspaceField;
        }
        set {
            this.subspaceField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string level {
        get {
            return this.levelField;
        }
        set {
            this.levelField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string savetime {
        get {
            return this.savetimeField;
        }
        set {
            this.savetimeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string createtime {
        get {
            return this.createtimeField;
        }
        set {
            this.createtimeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string completiontime {
        get {
            return this.completiontimeField;
        }
        set {
            this.completiontimeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string pittime {
        get {
            return this.pittimeField;
        }
        set {
            this.pittimeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string rmodel {
        get {
            return this.rmodelField;
        }
        set {
            this.rmodelField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string numberofstripes {
        get {
            return this.numberofstripesField;
        }
        set {
            this.numberofstripesField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string objectinfo {
        get {
            return this.objectinfoField;
        }
        set {
            this.objectinfoField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class RecoveryPlansRecoveryGroupRecoveryItemStripe {
    
    private string objectnameField;
    
    private string createtimeField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string objectname {
        get {
            return this.objectnameField;
        }
        set {
            this.objectnameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string createtime {
        get {
            return this.createtimeField;
        }
        set {
            this.createtimeField = value;
        }
    }
}


[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class NewDataSet {
    
    private RecoveryPlans[] itemsField;
    
    [System.Xml.Serialization.XmlElementAttribute("RecoveryPlans")]
    public RecoveryPlans[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
}
