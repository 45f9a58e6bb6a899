// Namespace that CommandUIRotate and CommandUISelectTextfield import; it holds no types of its own.
namespace EventAggregation { }
