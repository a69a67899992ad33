/*
 * Data for a public service facility review. PublicServiceNorm holds the facility list plus two
 * static totals that every instance shares, so replacing one affects all of them. Each
 * PublicServiceModel breaks a facility into overall ranges, a construction scale and per-phase
 * ResidentialProjects. AreaScope is the building block throughout: a min/max range with unit,
 * building type, measured value, original ratio text and a pass flag. GeneralAndServiceScale
 * groups three ranges with a DesignPlan that records area, position and a numeric result code.
 */
using System;
using System.Collections.Generic;

namespace ReportManager.Model.Examine
{
    /// <summary>
    /// 公共服务设施规范
    /// </summary>
    [Serializable]
    public class PublicServiceNorm : BaseModel
    {
        /// <summary>
        /// Starts null, so a list must be assigned before facilities are added.
        /// </summary>
        public List<PublicServiceModel> publicServiceModels;

        // 总的配建规模数据 Min、Max
        static AreaScope allMinArea = new AreaScope() { MinArea = 2642, MaxArea = 3250 };
        // 总的每千人指标数据 Min、Max
        static AreaScope allThousandNorm = new AreaScope() { MinArea = 2692, MaxArea = 3126 };

        /// <summary>
        /// 总的配建规模审查
        /// </summary>
        public static AreaScope AllMinArea { get => allMinArea; set => allMinArea = value; }

        /// <summary>
        /// 总的每千人指标审查
        /// </summary>
        public static AreaScope AllThousandNorm { get => allThousandNorm; set => allThousandNorm = value; }



        /// <summary>
        /// Always reports LivePublicService; the protected setter discards any value, so derived
        /// code cannot change it.
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType { get => EntityTypeDefinitionModel.ExtendTypeEnum.LivePublicService; protected set {} }
        /// <summary>
        /// Overrides the base class's child name with a fixed string.
        /// </summary>
        protected override string ExtendChildName { get => "PublicServiceNorm"; }
    }

    /// <summary>
    /// 公共服务设施审查对象
    /// </summary>
    [Serializable]
    public class PublicServiceModel
    {
        string name;
        /// <summary>
        /// These ranges, the service scale and the project list all start null.
        /// </summary>
        AreaScope totalMinScale;
        AreaScope totalThousandNorm;

        GeneralAndServiceScale totalServiceScale;

        List<ResidentialProjects> residentialProjects;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get => name; set => name = value; }

        /// <summary>
        /// 总的设施配建规模
        /// </summary>
        public AreaScope TotalMinScale { get => totalMinScale; set => totalMinScale = value; }

        /// <summary>
        /// 总的设施每千人指标
        /// </summary>
        public AreaScope TotalThousandNorm { get => totalThousandNorm; set => totalThousandNorm = value; }
       
        /// <summary>
        /// 公共服务建设规模
        /// </summary>
        public GeneralAndServiceScale TotalServiceScale { get => totalServiceScale; set => totalServiceScale = value; }

        /// <summary>
        /// 分期情况
        /// </summary>
        public List<ResidentialProjects> ResidentialProjects { get => residentialProjects; set => residentialProjects = value; }
    }

    /// <summary>
    /// 审查范围
    /// </summary>
    [Serializable]
    public class AreaScope
    {
        /// <summary>
        /// MinArea and MaxArea bound the accepted range. This class performs no comparison itself.
        /// </summary>
        double minArea;
        double maxArea;
        string unit;
        string buidType;

        double typeNum;
        string originalText;

        bool isPass;

        /// <summary>
        /// Parameterless constructor used by the object initializers for the static totals in
        /// PublicServiceNorm.
        /// </summary>
        public AreaScope()
        {

        }

        /// <summary>
        /// 审查范围小值
        /// </summary>
        public double MinArea { get => minArea; set => minArea = value; }

        /// <summary>
        /// 审查范围大值
        /// </summary>
        public double MaxArea { get => maxArea; set => maxArea = value; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get => unit; set => unit = value; }

        /// <summary>
        /// 建筑物类型
        /// </summary>
        public string BuidType { get => buidType; set => buidType = value; }


        /// <summary>
        /// 审查时的值(千人指标，当量人口)
        /// </summary>
        public double TypeNum { get => typeNum; set => typeNum = value; }

        /// <summary>
        /// 原始配比
        /// </summary>
        public string OriginalText { get => originalText; set => originalText = value; }

        /// <summary>
        /// Holds whatever a caller sets and defaults to false.
        /// </summary>
        public bool IsPass { get => isPass; set => isPass = value; }
    }

    /// <summary>
    /// 住宅分区数据对象
    /// </summary>
    [Serializable]
    public class ResidentialProjects
    {
        HierarchyEnum hierarchy;

        string name;

        AreaScope minScaleArea;

        AreaScope thousandNorm;

        List<GeneralAndServiceScale> generalAndServiceList;

        /// <summary>
        /// Uses the WPF System.Windows.Point type for the label position.
        /// </summary>
        System.Windows.Point nameLoaction;

        public HierarchyEnum Hierarchy { get => hierarchy; set => hierarchy = value; }
        public string Name { get => name; set => name = value; }
        public AreaScope MinScaleArea { get => minScaleArea; set => minScaleArea = value; }
        public AreaScope ThousandNorm { get => thousandNorm; set => thousandNorm = value; }
        public List<GeneralAndServiceScale> GeneralAndServiceList { get => generalAndServiceList; set => generalAndServiceList = value; }
        public System.Windows.Point NameLoaction { get => nameLoaction; set => nameLoaction = value; }

        /// <summary>
        /// 验证结果
        /// </summary>
        public bool VerifyResult { get => verifyResult; set => verifyResult = value; }

        /// <summary>
        /// Declared after its property. It starts true, so a project reads as verified until a
        /// caller sets it false.
        /// </summary>
        bool verifyResult = true;
    }

    /// <summary>
    /// 建设规模配比
    /// </summary>
    public class GeneralAndServiceScale
    {
        AreaScope buidArea;

        AreaScope generalArea;

        AreaScope serviceScale;

        /// <summary>
        /// Starts as a new DesignPlan, so Plan is non-null on a fresh object while the three ranges
        /// start null.
        /// </summary>
        DesignPlan plan = new DesignPlan();

        /// <summary>
        /// 总建造面积(㎡)
        /// </summary>
        public AreaScope BuidArea { get => buidArea; set => buidArea = value; }

        /// <summary>
        /// 总服务人口(人口数)
        /// </summary>
        public AreaScope GeneralArea { get => generalArea; set => generalArea = value; }

        /// <summary>
        /// 总配建规模（㎡）
        /// </summary>
        public AreaScope ServiceScale { get => serviceScale; set => serviceScale = value; }

        /// <summary>
        /// 空间布局
        /// </summary>
        public DesignPlan Plan { get => plan; set => plan = value; }
    }

    /// <summary>
    /// 空间设计方案
    /// </summary>
    public class DesignPlan
    {
        /// <summary>
        /// Both ranges start as empty AreaScope objects, so TotalArea and UseArea can be filled
        /// without null checks.
        /// </summary>
        AreaScope totalArea = new AreaScope();
        AreaScope useArea = new AreaScope();
        string position;
        /// <summary>
        /// Starts at the pass code, so a plan that is never evaluated reads as passed.
        /// </summary>
        int planResult = 0;//0 为通过  1为用地不满足要求  2为用地满分要求，位置不满足要求

        public AreaScope TotalArea { get => totalArea; set => totalArea = value; }
        public AreaScope UseArea { get => useArea; set => useArea = value; }
        public string Position { get => position; set => position = value; }
        public int PlanResult { get => planResult; set => planResult = value; }
    }
}
