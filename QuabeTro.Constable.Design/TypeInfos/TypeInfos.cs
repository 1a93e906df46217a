namespace QuabeTro.Constable.Design.TypeInfos
{
  using System;
  using QuabeTro.Constable.Design.Fallback;
  using QuabeTro.Constable.Design.Views;
  using QuabeTro.Constable.Model;
  using QuabeTro.Design;

  /// <summary>
  /// Names and pictures AuthorizationPolicy in the designer.
  /// </summary>
  public class PolicyTypeInfo : TypeInfo
  {
    public PolicyTypeInfo() : base(typeof(QuabeTro.Constable.AuthorizationPolicy), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(QuabeTro.Constable.AuthorizationPolicy))))
    {
    }
  }

  /// <summary>
  /// Names and pictures Action in the designer.
  /// </summary>
  public class ActionTypeInfo : TypeInfo
  {
    public ActionTypeInfo() : base(typeof(Model.Action), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(Model.Action))))
    {
    }
  }

  /// <summary>
  /// Names and pictures ActionCollection in the designer.
  /// </summary>
  public class ActionCollectionTypeInfo : TypeInfo
  {
    public ActionCollectionTypeInfo() : base(typeof(ActionCollection), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(ActionCollection))))
    {
    }
  }

  /// <summary>
  /// Names and pictures ActionRule in the designer.
  /// </summary>
  public class ActionRuleTypeInfo : TypeInfo
  {
    public ActionRuleTypeInfo() : base(typeof(ActionRule), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(ActionRule))))
    {
    }
  }

  /// <summary>
  /// Names and pictures ActionRuleCollection in the designer.
  /// </summary>
  public class ActionRuleCollectionTypeInfo : TypeInfo
  {
    public ActionRuleCollectionTypeInfo() : base(typeof(ActionRuleCollection), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(ActionRuleCollection))))
    {
    }
  }

  /// <summary>
  /// Names and pictures Property in the designer.
  /// </summary>
  public class PropertyTypeInfo : TypeInfo
  {
    public PropertyTypeInfo() : base(typeof(Property), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(Property))))
    {
    }
  }

  /// <summary>
  /// Names and pictures PropertyCollection in the designer.
  /// </summary>
  public class PropertyCollectionTypeInfo : TypeInfo
  {
    public PropertyCollectionTypeInfo() : base(typeof(PropertyCollection), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(PropertyCollection))))
    {
    }
  }

  /// <summary>
  /// Names and pictures PropertyRule in the designer.
  /// </summary>
  public class PropertyRuleTypeInfo : TypeInfo
  {
    public PropertyRuleTypeInfo() : base(typeof(PropertyRule), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(PropertyRule))))
    {
    }
  }

  /// <summary>
  /// Names and pictures PropertyRuleCollection in the designer.
  /// </summary>
  public class PropertyRuleCollectionTypeInfo : TypeInfo
  {
    public PropertyRuleCollectionTypeInfo() : base(typeof(PropertyRuleCollection), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(PropertyRuleCollection))))
    {
    }
  }

  /// <summary>
  /// Names and pictures Role in the designer.
  /// </summary>
  public class RoleTypeInfo : TypeInfo
  {
    public RoleTypeInfo() : base(typeof(Role), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(Role))))
    {
    }
  }

  /// <summary>
  /// Names and pictures RoleCollection in the designer.
  /// </summary>
  public class RoleCollectionTypeInfo : TypeInfo
  {
    public RoleCollectionTypeInfo() : base(typeof(RoleCollection), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(RoleCollection))))
    {
    }
  }

  /// <summary>
  /// Names and pictures State in the designer.
  /// </summary>
  public class StateTypeInfo : TypeInfo
  {
    public StateTypeInfo() : base(typeof(State), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(State))))
    {
    }
  }

  /// <summary>
  /// Names and pictures StateCollection in the designer.
  /// </summary>
  public class StateCollectionTypeInfo : TypeInfo
  {
    public StateCollectionTypeInfo() : base(typeof(StateCollection), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(StateCollection))))
    {
    }
  }

  /// <summary>
  /// Names and pictures FallbackPolicy in the designer.
  /// </summary>
  public class FallbackPolicyTypeInfo : TypeInfo
  {
    public FallbackPolicyTypeInfo() : base(typeof(FallbackPolicy), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(FallbackPolicy))))
    {
    }
  }

  /// <summary>
  /// Names and pictures FallbackAction in the designer.
  /// </summary>
  public class FallbackActionTypeInfo : TypeInfo
  {
    public FallbackActionTypeInfo() : base(typeof(FallbackAction), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(FallbackAction))))
    {
    }
  }

  /// <summary>
  /// Names and pictures FallbackActionRule in the designer.
  /// </summary>
  public class FallbackActionRuleTypeInfo : TypeInfo
  {
    public FallbackActionRuleTypeInfo() : base(typeof(FallbackActionRule), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(FallbackActionRule))))
    {
    }
  }

  /// <summary>
  /// Names and pictures FallbackProperty in the designer.
  /// </summary>
  public class FallbackPropertyTypeInfo : TypeInfo
  {
    public FallbackPropertyTypeInfo() : base(typeof(FallbackProperty), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(FallbackProperty))))
    {
    }
  }

  /// <summary>
  /// Names and pictures FallbackPropertyRule in the designer.
  /// </summary>
  public class FallbackPropertyRuleTypeInfo : TypeInfo
  {
    public FallbackPropertyRuleTypeInfo() : base(typeof(FallbackPropertyRule), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(FallbackPropertyRule))))
    {
    }
  }

  /// <summary>
  /// Names and pictures FallbackRole in the designer.
  /// </summary>
  public class FallbackRoleTypeInfo : TypeInfo
  {
    public FallbackRoleTypeInfo() : base(typeof(FallbackRole), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(FallbackRole))))
    {
    }
  }

  /// <summary>
  /// Names and pictures FallbackState in the designer.
  /// </summary>
  public class FallbackStateTypeInfo : TypeInfo
  {
    public FallbackStateTypeInfo() : base(typeof(FallbackState), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(FallbackState))))
    {
    }
  }

  /// <summary>
  /// Names and pictures PolicySimulationViewAdapter in the designer.
  /// </summary>
  public class PolicySimulationViewAdapterTypeInfo : TypeInfo
  {
    public PolicySimulationViewAdapterTypeInfo() : base(typeof(PolicySimulationViewAdapter), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(PolicySimulationViewAdapter))))
    {
    }
  }

  /// <summary>
  /// Names and pictures Exception in the designer.
  /// </summary>
  public class ExceptionTypeInfo : TypeInfo
  {
    public ExceptionTypeInfo() : base(typeof(Exception), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(Exception))))
    {
    }
  }

  /// <summary>
  /// Names and pictures AppDomain in the designer.
  /// </summary>
  public class AppDomainTypeInfo : TypeInfo
  {
    public AppDomainTypeInfo() : base(typeof(AppDomain), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(AppDomain))))
    {
    }
  }

  /// <summary>
  /// Names and pictures Assembly in the designer.
  /// </summary>
  public class AssemblyTypeInfo : TypeInfo
  {
    public AssemblyTypeInfo() : base(typeof(System.Reflection.Assembly), new VisualInfo(DesignHelper.GetTypeDisplayName(typeof(System.Reflection.Assembly))))
    {
    }
  }
}
