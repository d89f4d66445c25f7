namespace DrareNo.Dart {
}
